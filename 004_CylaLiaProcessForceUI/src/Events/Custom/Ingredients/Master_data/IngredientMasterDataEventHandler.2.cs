/*
 * Handles item events for forms of type DORBEFEN_IgdMasterData: tab switching, link buttons,
 * choose-from-list results, validation refreshes, skipping matrix loads and certificate
 * attachments. Most handlers follow one pattern. They create an empty ingredient master data
 * document through the UDO factory, fill it from the form with LoadFromForm, change a line, then
 * write it back with LoadToForm. Certificate grid state goes through
 * IngredientMasterDataFormHelper: it is saved before the selected classification changes or the
 * form is submitted, and cleared when record data loads. Matrix event rows are 1-based and become
 * 0-based line indices through Row - 1.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.SBO;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    /// <summary>
    /// The attribute key is the same form type that HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        public IngredientMasterDataEventHandler()
        {
            // An item in this list gets a full form refresh in OnValidateAfter when its value
            // changed; other items only get the certificate line step.
            this.validatingControls = new List<String>();
            this.validatingControls.Add("tbxCode");
            this.validatingControls.Add("mtxAlg");
            this.validatingControls.Add("mtxClass");
            this.validatingControls.Add("mtxSpec");
        }

        /// <summary>
        /// The three folder tabs map to pane levels 1 (allergens), 2 (certificates) and 3
        /// (specifications).
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tabAllerg")
            {
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            }
            if (itemEvent.ItemUID == "tabCer")
            {
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            }

            if (itemEvent.ItemUID == "tabSpec")
            {
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The category form is opened with doc.IngredientCategory.Code, the category record's
            // key, and only when U_Category on the header is filled.
            if (itemEvent.ItemUID == "lnkCat")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IIngredientMasterData doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ingredientMasterData);
                (doc as UIUDOBean).LoadFromForm(form);
                if (!String.IsNullOrEmpty(doc.U_Category))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", doc.IngredientCategory.Code, ObjectTypes.ingredientCategory);
                }
            }

            // Row >= 1 skips clicks that are not on a data row. Saving comes before loading so
            // that certificate edits for the old classification are stored before the grid is
            // refilled for the clicked line; for example, Row 3 loads line index 2.
            if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
            {
                IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
            }

            // Item "1" is the form's main add/update button; certificates are saved before the
            // form's own save, and only in add or update mode.
            if (itemEvent.ItemUID == "1")
            {
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The allergen line holds U_AlgCode, so the allergen is first looked up by that code
            // to get the record Code that the master data form opens with.
            if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IIngredientMasterData doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ingredientMasterData);
                (doc as UIUDOBean).LoadFromForm(form);
                doc.Allergens.SetCurrentLine(itemEvent.Row - 1);
                if (!String.IsNullOrEmpty(doc.Allergens.U_AlgCode))
                {
                    IAllergen allergen = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.allergen) as IAllergen;
                    allergen.GetByAlgCode(doc.Allergens.U_AlgCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", allergen.Code, ObjectTypes.allergen);
                }
            }

            // This branch reacts to a link press in any column of the classification matrix.
            if (itemEvent.ItemUID == "mtxClass")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                IIngredientMasterData doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ingredientMasterData);
                (doc as UIUDOBean).LoadFromForm(form);
                doc.Classifications.SetCurrentLine(itemEvent.Row - 1);
                if (!String.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                {
                    // The line stores the classification's U_Code, so the record key is looked up
                    // in @DORBEFEN_OICS before the form can be opened.
                    string classificationCode = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", doc.Classifications.U_ClassCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", classificationCode, ObjectTypes.ingredientClassification);
                    // Stops the event from bubbling, so the default link action does not run after
                    // this form is opened.
                    SetBubbleEvent(false);
                }
            }

        }

        /// <summary>
        /// The user data source "Load" works as a counter of matrix loads to skip. With Load = "2",
        /// the next two loads are cancelled and the value counts down 2 → 1 → 0; the third load
        /// proceeds. A missing source or a non-numeric value throws, is swallowed, and the load
        /// proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                int trash = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (trash > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (trash - 1).ToString();
                    return;
                }
            }
            catch (Exception)
            {

            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The round trip from form to document and back rewrites the form with the values the
            // document holds after loading. The form stays frozen during this and is unfrozen in
            // finally even when loading fails.
            if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientMasterData doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ingredientMasterData) as IIngredientMasterData;
                try
                {
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);

                }
                catch (Exception ex)
                {
                    // Errors are shown on the status bar and registered, but not rethrown, so the
                    // validate event still completes.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, controlCenterError: true, exception: ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            // This runs after every validate event, whichever item fired it and whether or not it
            // changed.
            IngredientMasterDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing here keeps certificate rows from the previously shown record out of the
            // grid.
            IngredientMasterDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable dict = cfl_Event.SelectedObjects;
            // Nothing happens when no selection table comes back.
            if (dict != null)
            {
                if (cfl_Event.ChooseFromListUID == "CFL_IgdCategory")
                {
                    String igdCategoryCode = dict.GetValue("U_Code", 0).ToString();
                    if (!String.IsNullOrEmpty(igdCategoryCode))
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        // Only the first selected row is used; the header record sits at offset 0
                        // of @DORBEFEN_OIMD.
                        form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, igdCategoryCode);
                        // Switching to update mode marks the record as changed; add mode is kept
                        // as is so a new record is still added, not updated. The same rule follows
                        // every branch below except the certificate BP one.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }

                if (cfl_Event.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                {
                    String bpCode = dict.GetValue("CardCode", 0).ToString();
                    if (!String.IsNullOrEmpty(bpCode))
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IIngredientMasterData doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ingredientMasterData) as IIngredientMasterData;
                        (doc as UIUDOBean).LoadFromForm(form);
                        // Only the first selected business partner is used, and it is written to
                        // the specification line of the event row.
                        doc.Specifications.SetCurrentLine(cfl_Event.Row - 1);
                        doc.Specifications.U_BPCode = bpCode;
                        (doc as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }

                if (cfl_Event.ChooseFromListUID == "CFL_AlgCode")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IIngredientMasterData doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ingredientMasterData) as IIngredientMasterData;
                    (doc as UIUDOBean).LoadFromForm(form);
                    // Every selected allergen is handled, not only the first: each code is written
                    // to the current allergen line, then Add() is called on the allergen lines.
                    doc.Allergens.SetCurrentLine(cfl_Event.Row - 1);
                    for (int i = 0; i < dict.Rows.Count; i++)
                    {
                        String algCode = dict.GetValue("U_Code", i).ToString();
                        doc.Allergens.U_AlgCode = algCode;
                        doc.Allergens.Add();
                    }
                    (doc as UIUDOBean).LoadToForm(form);
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }

                // The first selected code goes to the clicked line; each later code goes to the
                // last line. A code already present on any line is reported and skipped. A filled
                // target line gets Add() first, while an empty one is reused. Example: clicking an
                // empty row 2 and picking A and B puts A on index 1; for B the last line is
                // current, and if it is filled a line is added before B is set.
                if (cfl_Event.ChooseFromListUID == "CFL_ClassCode")
                {
                    int count = dict.Rows.Count;
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IIngredientMasterData doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ingredientMasterData) as IIngredientMasterData;
                    (doc as UIUDOBean).LoadFromForm(form);
                    for (int i = 0; i < count; i++)
                    {
                        if (i == 0)
                        {
                            doc.Classifications.SetCurrentLine(cfl_Event.Row - 1);
                        }
                        else
                        {

                            doc.Classifications.SetCurrentLine(doc.Classifications.Count - 1);
                        }

                        String clsCode = dict.GetValue("U_Code", i);
                        if (doc.Classifications.Count(cls => cls.U_ClassCode == clsCode) > 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                            {
                                doc.Classifications.Add();
                            }
                            doc.Classifications.U_ClassCode = clsCode;
                        }
                    }
                    (doc as UIUDOBean).LoadToForm(form);
                    // After the matrix is rewritten, the certificate grid is reloaded for the
                    // clicked classification line.
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }

                if (cfl_Event.ChooseFromListUID == "CFL_CERT_BP_CODE")
                {
                    String bpCode = dict.GetValue("CardCode", 0).ToString();
                    if (!String.IsNullOrEmpty(bpCode))
                    {
                        // The card name is read from OCRD so the grid's display column matches the
                        // chosen code.
                        String bpName = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", bpCode);

                        DataTable dsCerts = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");

                        // itemEvent.Row is used without the -1 shift as the dtCerts row index,
                        // unlike the matrix handlers. The form mode is not changed here.
                        dsCerts.SetValue("U_BPCode", itemEvent.Row, bpCode);
                        dsCerts.SetValue("colBpName", itemEvent.Row, bpName);
                    }
                }

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;
            // Only events from forms of type DORBEFEN_IgdMasterData are handled here.
            result = (itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData");
            return result;
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Double-clicking the attachment cell picks a file and copies it into the company's
            // attachment folder; without a configured folder only an error is shown.
            if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
            {
                String path = ConnectionHolder.Company.AttachMentPath;
                if (String.IsNullOrEmpty(path))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                    return;
                }
                else
                {
                    var fileName = FileDialog.ShowFileDialog();
                    // An empty name from the dialog leaves the row unchanged.
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        // Only the file name is kept, so a file of the same name already in the
                        // attachment folder is overwritten by the copy (overwrite is true).
                        string dest = System.IO.Path.Combine(path, System.IO.Path.GetFileName(fileName));
                        System.IO.File.Copy(fileName, dest, true);
                        // The row's attachment path points to the copy in the attachment folder,
                        // not to the file the user picked.
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, dest);
                    }
                }
            }
        }


    }
}
