/*
 * Handles events for forms of type DORBEFEN_IgdMasterData: ingredient master data with allergen,
 * classification, specification and certificate panes. Most handlers follow one round trip. They
 * create an empty ingredient document through UdoFactoryClass, fill it from the form with
 * LoadFromForm, change the current line, write it back with LoadToForm, and then move the form to
 * update mode unless it is adding. Link presses resolve the stored codes to record keys and open
 * the related master data forms. The certificate grid is handled by
 * IngredientMasterDataFormHelper: it is saved, reloaded for the pressed classification line,
 * cleared after a data load and extended after validation. A "Load" user data source acts as a
 * counter that cancels matrix load events while it is above zero.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    /// <summary>
    /// The same form type string is tested again in HandleEvent, which rejects events from any
    /// other form.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the item UIDs whose changed values make OnValidateAfter rebuild the whole form
        /// from the document.
        /// </summary>
        public IngredientMasterDataEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
        }

        /// <summary>
        /// Each tab item maps to a fixed pane level: "tabAllerg" to 1, "tabCer" to 2 and "tabSpec"
        /// to 3. Other items are ignored.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "tabAllerg")
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);

                if (itemEvent.ItemUID == "tabCer")
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);

                if (itemEvent.ItemUID == "tabSpec")
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
            }
            catch (Exception)
            {
                // The catch rethrows the exception unchanged, and the other handlers in this class
                // use the same pattern.
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The document is built from the form, so U_Category holds the value currently
                // shown, saved or not. The category form is opened with IngredientCategory.Code,
                // not with U_Category itself, and nothing opens when the category is empty.
                if (itemEvent.ItemUID == "lnkCat")
                {
                    Form form = itemEvent.CurrentForm;
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdMasterData);
                    (ingredientMasterData as UIUDOBean).LoadFromForm(form);

                    if (!String.IsNullOrEmpty(ingredientMasterData.U_Category))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredientMasterData.IngredientCategory.Code, ObjectTypes.DORBEFEN_IgdCategory, false);
                    }
                }


                // Row is 1-based and rows below 1 are skipped; the helper takes a 0-based line,
                // hence Row - 1. The grid's current contents are saved first, then the
                // certificates for the pressed classification line are loaded.
                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                }

                // Item "1" is the form's main OK/Add/Update button. Because this is the
                // before-event, certificates are saved only in add or update mode, ahead of the
                // form's own save.
                if (itemEvent.ItemUID == "1")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                        IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a link press in the allergen code column is handled. The 1-based matrix row
                // becomes a 0-based line index for SetCurrentLine.
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    Form form = itemEvent.CurrentForm;
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdMasterData);
                    (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                    ingredientMasterData.Allergens.SetCurrentLine(itemEvent.Row - 1);

                    if (!String.IsNullOrEmpty(ingredientMasterData.Allergens.U_AlgCode))
                    {
                        // The line keeps the allergen's U_AlgCode. GetByAlgCode loads the allergen
                        // record so its Code can be passed to the form opener.
                        IAllergen allergen = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdAllergen) as IAllergen;
                        allergen.GetByAlgCode(ingredientMasterData.Allergens.U_AlgCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", allergen.Code, ObjectTypes.DORBEFEN_IgdAllergen, false);
                    }
                }

                // Unlike the allergen branch, any column of the classification matrix is accepted
                // here. SetBubbleEvent(false) is also called only in this branch, after the form
                // is opened.
                if (itemEvent.ItemUID == "mtxClass")
                {
                    Form form = itemEvent.CurrentForm;
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdMasterData);
                    (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                    ingredientMasterData.Classifications.SetCurrentLine(itemEvent.Row - 1);

                    if (!String.IsNullOrEmpty(ingredientMasterData.Classifications.U_ClassCode))
                    {
                        // The line stores the classification's U_Code, not its record key. The key
                        // of the @DORBEFEN_OICS row is looked up before the form can be opened.
                        var code = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", ingredientMasterData.Classifications.U_ClassCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", code, ObjectTypes.DORBEFEN_ClassAndSpec, false);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Works as a countdown. With "Load" at 2, the next two matrix loads are
                    // cancelled, leaving 1 and then 0, and the third load proceeds.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // The round trip runs only when a value actually changed in one of the four
                // controls named in the constructor; other validations skip it.
                if (itemEvent.ItemChanged
                    && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdMasterData) as IIngredientMasterData;

                    try
                    {
                        // Freezing stops redraws while the form is rewritten. The finally block
                        // unfreezes it even when the reload fails.
                        form.Freeze(true);
                        (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                        (ingredientMasterData as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh is shown on the status bar and registered, but not
                        // rethrown, so the validation itself still completes.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Runs on every validate event, whether or not a value changed or the item is one
                // of the listed controls.
                IngredientMasterDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The certificate grid is cleared each time record data is loaded into the form.
                IngredientMasterDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SelectedObjects is null when the user closes the list without choosing, and then
                // nothing below runs.
                var cfl = itemEvent.CFL_Event;
                var selectedObjects = cfl.SelectedObjects;

                if (selectedObjects != null)
                {

                    if (cfl.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        // Only the first selected row is used. Its U_Code, not a record key, is
                        // written to row 0 of the header data source.
                        string code = selectedObjects.GetValue("U_Code", 0).ToString();

                        if (!String.IsNullOrEmpty(code))
                        {
                            Form frm = itemEvent.CurrentForm;
                            frm.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, code);

                            // Moving to update mode is what makes the form treat the record as
                            // changed; in add mode the mode is left alone.
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cfl.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        string bpCode = selectedObjects.GetValue("CardCode", 0).ToString();

                        if (!String.IsNullOrEmpty(bpCode))
                        {
                            Form frm = itemEvent.CurrentForm;
                            IIngredientMasterData ingredientMaster = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdMasterData) as IIngredientMasterData;
                            (ingredientMaster as UIUDOBean).LoadFromForm(frm);
                            // cfl.Row is the 1-based matrix row the list was opened from. The
                            // business partner code is written to that specification line only.
                            ingredientMaster.Specifications.SetCurrentLine(cfl.Row - 1);
                            ingredientMaster.Specifications.U_BPCode = bpCode;
                            (ingredientMaster as UIUDOBean).LoadToForm(frm);

                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cfl.ChooseFromListUID == "CFL_AlgCode")
                    {
                        Form frm = itemEvent.CurrentForm;
                        IIngredientMasterData ingredientMaster = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdMasterData) as IIngredientMasterData;
                        (ingredientMaster as UIUDOBean).LoadFromForm(frm);
                        // The first code goes to the line the list was opened from. Add() is
                        // called after each code, so n selections call Add n times, and no
                        // duplicate check is made here.
                        ingredientMaster.Allergens.SetCurrentLine(cfl.Row - 1);

                        for (int i = 0; i < selectedObjects.Rows.Count; i++)
                        {
                            string algCode = selectedObjects.GetValue("U_Code", i).ToString();
                            ingredientMaster.Allergens.U_AlgCode = algCode;
                            ingredientMaster.Allergens.Add();
                        }

                        (ingredientMaster as UIUDOBean).LoadToForm(frm);

                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cfl.ChooseFromListUID == "CFL_ClassCode")
                    {
                        int rowCount = selectedObjects.Rows.Count;
                        Form frm = itemEvent.CurrentForm;
                        IIngredientMasterData ingredientMaster = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_IgdMasterData) as IIngredientMasterData;
                        (ingredientMaster as UIUDOBean).LoadFromForm(frm);

                        // The first selected code targets the row the list was opened from, and
                        // every later code targets the last line. For example, opened from row 3
                        // with A and B chosen: A is written to index 2, then B goes to the last
                        // line, or to a newly added one if that line already has a code.
                        for (int i = 0; i < rowCount; i++)
                        {
                            if (i == 0)
                                ingredientMaster.Classifications.SetCurrentLine(cfl.Row - 1);
                            else
                                ingredientMaster.Classifications.SetCurrentLine(ingredientMaster.Classifications.Count - 1);

                            string clsCode = selectedObjects.GetValue("U_Code", i);

                            // The duplicate test covers every classification line, including the
                            // target line. A code already present is reported and skipped without
                            // changing any line.
                            if (ingredientMaster.Classifications.Where(cls => cls.U_ClassCode == clsCode).Count() > 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                                continue;
                            }

                            // Add() runs only when the target line is already filled, so an empty
                            // line is reused instead of leaving a blank row behind.
                            if (!String.IsNullOrEmpty(ingredientMaster.Classifications.U_ClassCode))
                            {
                                ingredientMaster.Classifications.Add();
                            }

                            ingredientMaster.Classifications.U_ClassCode = clsCode;
                        }

                        (ingredientMaster as UIUDOBean).LoadToForm(frm);
                        // Certificates are reloaded for itemEvent.Row - 1, the event's own row,
                        // after the new classification lines reach the form.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);

                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cfl.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        string bpCode = selectedObjects.GetValue("CardCode", 0).ToString();

                        if (!String.IsNullOrEmpty(bpCode))
                        {
                            // The partner name is read from OCRD by CardCode, so the grid shows
                            // both the code and its name.
                            string bpName = MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", bpCode);
                            DataTable table = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            // The grid row is written at itemEvent.Row without subtracting one,
                            // unlike the matrix branches. The form mode is not changed here.
                            table.SetValue("U_BPCode", itemEvent.Row, bpCode);
                            table.SetValue("colBpName", itemEvent.Row, bpName);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The handler accepts only events whose extended form type matches the one in the
            // class attribute.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
            return result;
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    // Attachments are copied into the company's attachment folder. When no folder
                    // is configured, an error is shown and no file dialog opens.
                    string attPath = CylaLia.Core.Connection.ConnectionHolder.Company.AttachMentPath;

                    if (String.IsNullOrEmpty(attPath))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }

                    // An empty path, as when the dialog is cancelled, leaves the certificate
                    // unchanged.
                    var path = FileDialog.ShowFileDialog();

                    if (!String.IsNullOrEmpty(path))
                    {
                        var fileName = Path.GetFileName(path);
                        var newPath = Path.Combine(attPath, fileName);
                        // Numbering starts at 1 and increases until a free name is found. For
                        // example, with report.pdf and report_1.pdf present, the copy becomes
                        // report_2.pdf.
                        int copyIndex = 1;
                        while (File.Exists(newPath))
                            newPath = Path.Combine(attPath, Path.GetFileNameWithoutExtension(fileName) + "_" + copyIndex++ + Path.GetExtension(fileName));
                        // A file with the same name already in the shared attachment folder is
                        // kept; the copy gets a numbered name instead. The
                        // certificate then stores the copied path, not the path the user picked.
                        File.Copy(path, newPath, true);
                        // The stored path is the copied file's new location, written to the
                        // double-clicked grid row.
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, newPath);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
