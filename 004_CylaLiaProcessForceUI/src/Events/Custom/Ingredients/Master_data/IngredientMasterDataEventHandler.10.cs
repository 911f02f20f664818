/*
 * Handles SAP Business One item events on the ingredient master data form. It switches tab panes,
 * opens the linked category, allergen and classification master data forms, and applies
 * choose-from-list picks to the document. Most branches build an ingredient document from the
 * form's current values, change it, and write it back with LoadToForm. If the form is not in add
 * mode, they then set it to update mode. The certificate grid depends on the selected
 * classification line: it is saved before the selection changes or the record is committed,
 * reloaded for the new line, and cleared whenever a record's data loads.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Documents.Queries.Queries_UDO;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Tools.UDO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Controller.UDO;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.DI.Master_data.Ingredients;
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
    /// Handles item events for forms of type DORBEFEN_IgdMasterData only; HandleEvent filters by
    /// FormTypeEx, so every override below assumes this form's items and data sources exist.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        public IngredientMasterDataEventHandler()
        {
            // OnValidateAfter does a full form refresh only when a changed item's UID is in this
            // list; any other item skips it.
            validatingControls = new System.Collections.Generic.List<string>();
            validatingControls.Add("tbxCode");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
        }

        /// <summary>
        /// Maps each tab item to a pane level: allergens 1, certificates 2, specifications 3. Any
        /// other pressed item falls through without effect.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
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
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so the caller sees the
                // exception as if no catch were present.
                throw;
            }
        }

        /// <summary>
        /// Runs before SAP processes the press, so certificate edits can be captured before the
        /// matrix selection changes or the record is written.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkCat")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    // The document is filled from the form's on-screen values, so a category
                    // chosen but not yet saved is still followed by the link.
                    IIngredientMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDORBEFEN_OIMD);
                    (document as UIUDOBean).LoadFromForm(form);

                    if (!string.IsNullOrEmpty(document.U_Category))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", document.IngredientCategory.Code, ObjectTypes.oIngredientCategory, false);
                    }
                }
                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    // The grid still holds the previously selected classification's certificates
                    // here, so they are saved before being replaced.
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                }
                // Item "1" is the form's standard OK/Add/Update button. Certificates are written
                // back only when that press will add or update the record.
                if (itemEvent.ItemUID == "1")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the link arrows in the allergen and classification matrices by opening the
        /// referenced master data record.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    IIngredientMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDORBEFEN_OIMD);
                    (document as UIUDOBean).LoadFromForm(form);
                    // Converts the 1-based matrix row to the 0-based allergen line before its code
                    // is read.
                    document.Allergens.SetCurrentLine(itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(document.Allergens.U_AlgCode))
                    {
                        var AllergenDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oIngredientAlergen) as IAllergen;
                        // The allergen line stores only the allergen code, so the allergen record
                        // is looked up by it to obtain the Code key the form opener needs.
                        AllergenDocument.GetByAlgCode(document.Allergens.U_AlgCode);

                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", AllergenDocument.Code, ObjectTypes.oIngredientAlergen, false);
                    }
                }
                if (itemEvent.ItemUID == "mtxClass")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    IIngredientMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDORBEFEN_OIMD);
                    (document as UIUDOBean).LoadFromForm(form);
                    document.Classifications.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(document.Classifications.U_ClassCode))
                    {
                        // The classification line stores U_Code; the key of the @DORBEFEN_OICS record
                        // is resolved from it before opening the form.
                        var classCode = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", document.Classifications.U_ClassCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", classCode, ObjectTypes.oDORBEFEN_OICS, false);
                        // Cancels SAP's default link handling for the classification matrix, so
                        // only the form opened above appears.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source counts pending matrix loads to suppress. A value of 2 blocks
        /// this load and stores 1, the next load is blocked and stores 0, and later loads proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // If the data source is missing or its value is not numeric, the inner empty
                    // catch absorbs the error and the load goes ahead normally.
                    int loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadValue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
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
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Only a changed value in a watched control triggers the refresh. Validation
                // without a change, or on other items, skips it.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDORBEFEN_OIMD) as IIngredientMasterData;
                    try
                    {
                        // Freezing suppresses repainting while the whole form is rewritten from
                        // the document. The finally block unfreezes it even if loading fails.
                        form.Freeze(true);
                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh failures are shown on the status bar and registered, but not
                        // rethrown, so validation itself still completes.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }


                // Runs after every validate event on this form, whether or not the item changed or
                // is in the watched list.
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
                // A freshly loaded record starts with an empty certificate grid, so certificates
                // from the previously shown record do not carry over.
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
                SAPbouiCOM.ChooseFromListEvent oCFLEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                // SelectedObjects is null when the user closes the list without choosing, and
                // every branch below is skipped.
                SAPbouiCOM.DataTable oDataTable = oCFLEvent.SelectedObjects;

                if (oDataTable != null)
                {
                    if (oCFLEvent.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        // Only the first selected row is used, even if several were picked.
                        string IgnCategory = oDataTable.GetValue("U_Code", 0).ToString();

                        if (!string.IsNullOrEmpty(IgnCategory))
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            // Writes straight into header row 0 of the table data source instead
                            // of going through the document object.
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, IgnCategory);
                            // Switching to update mode marks the record as changed. Add mode is
                            // left untouched so a new record is still added rather than updated.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    if (oCFLEvent.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        string vCode = oDataTable.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(vCode))
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;

                            IIngredientMasterData document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDORBEFEN_OIMD) as IIngredientMasterData;
                            (document as UIUDOBean).LoadFromForm(form);
                            // Only the specification line where the list was opened receives the
                            // business partner code.
                            document.Specifications.SetCurrentLine(oCFLEvent.Row - 1);
                            document.Specifications.U_BPCode = vCode;
                            (document as UIUDOBean).LoadToForm(form);

                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    if (oCFLEvent.ChooseFromListUID == "CFL_AlgCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        IIngredientMasterData ingredientMasterData =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDORBEFEN_OIMD) as
                                IIngredientMasterData;
                        (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                        // For each selected row, the code is written to the current allergen line
                        // and Add is called after it. The first code lands on the line where the
                        // list was opened.
                        ingredientMasterData.Allergens.SetCurrentLine(oCFLEvent.Row - 1);

                        for (int i = 0; i < oDataTable.Rows.Count; i++)
                        {
                            string code = oDataTable.GetValue("U_Code", i).ToString();
                            ingredientMasterData.Allergens.U_AlgCode = code;
                            ingredientMasterData.Allergens.Add();
                        }

                        (ingredientMasterData as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (oCFLEvent.ChooseFromListUID == "CFL_ClassCode")
                    {
                        var rowsCount = oDataTable.Rows.Count;

                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        IIngredientMasterData ingredientMasterData =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oDORBEFEN_OIMD) as
                                IIngredientMasterData;
                        (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                        for (int index = 0; index < rowsCount; index++)
                        {
                            if (index == 0)
                            {
                                ingredientMasterData.Classifications.SetCurrentLine(oCFLEvent.Row - 1);
                            }
                            else
                            {
                                ingredientMasterData.Classifications.SetCurrentLine(ingredientMasterData.Classifications.Count - 1);
                            }


                            string clsCode = oDataTable.GetValue("U_Code", index);

                            // Any line with the same code counts as a duplicate, including the
                            // current line. The pick is skipped with a message and the current
                            // line is left as it was.
                            if (ingredientMasterData.Classifications.Count(cls => cls.U_ClassCode == clsCode) > 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", new object[] { clsCode });
                                continue;
                            }
                            // A line that already holds a code is never overwritten: Add is called
                            // first, and the code goes to the line Add leaves current.
                            if (!string.IsNullOrEmpty(ingredientMasterData.Classifications.U_ClassCode))
                            {                                
                                ingredientMasterData.Classifications.Add();
                            }

                            ingredientMasterData.Classifications.U_ClassCode = clsCode;
                        }


                        (ingredientMasterData as UIUDOBean).LoadToForm(form);

                        // After the classification lines are rewritten, the certificate grid is
                        // reloaded for the line where the list was opened.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    // The event row is used directly as the dtCerts row index, unlike the matrix
                    // branches that subtract one. This branch does not change the form mode.
                    if (oCFLEvent.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        string vCode = oDataTable.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(vCode))
                        {
                            // The partner name is read from OCRD by card code so the grid shows it
                            // next to the code.
                            var vName = MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", vCode);
                            var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            dataTable.SetValue("U_BPCode", itemEvent.Row, vCode);
                            dataTable.SetValue("colBpName", itemEvent.Row, vName);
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
            try
            {
                // Restricts every override in this class to forms whose FormTypeEx is
                // DORBEFEN_IgdMasterData.
                return itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Double-clicking a certificate's attachment cell picks a file and copies it into
                // the company attachment folder.
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    var attachmentPath = ConnectionHolder.Company.AttachMentPath;
                    // Without a configured attachment folder there is nowhere to copy to, so the
                    // handler reports it and stops.
                    if (string.IsNullOrEmpty(attachmentPath))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }
                    var file = FileDialog.ShowFileDialog();

                    // An empty result, as when the dialog is cancelled, leaves the grid unchanged.
                    if (!string.IsNullOrEmpty(file))
                    {
                        var destination = Path.Combine(attachmentPath, Path.GetFileName(file));
                        // Only the file name is kept, so a chosen cert.pdf becomes cert.pdf in the
                        // attachment folder. The true argument overwrites an existing file of that
                        // name.
                        File.Copy(file, destination, true);

                        // The grid stores the path of the copy in the attachment folder, not the
                        // path of the originally chosen file.
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destination);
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
