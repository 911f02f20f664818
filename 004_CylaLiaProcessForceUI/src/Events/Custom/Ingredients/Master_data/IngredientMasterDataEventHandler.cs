/*
 * Handles UI events for the ingredient master data form and keeps its matrices, tab panes and
 * certificate grid in step with an ingredient master data document. Most handlers follow one
 * pattern: create a fresh document through the factory, read the whole form into it, change or
 * inspect one line, then write it back to the form or open a linked master data form. Certificates
 * are handled separately through the form helper: they are saved before the classification
 * selection changes or the form is confirmed, reloaded for the selected classification line, and
 * cleared whenever a record's data loads. HandleEvent limits the handler to forms of one type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Item IDs whose changed value makes OnValidateAfter re-read the whole form into a
        /// document and write it back.
        /// </summary>
        private List<string> validatingControls;

        public IngredientMasterDataEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
        }
        
        /// <summary>
        /// Pressing one of the three tabs shows its pane: allergens at level 1, certificates at 2,
        /// specifications at 3.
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
            catch
            {
                throw;
            }
            
        }

        /// <summary>
        /// Runs before the pressed item's default action, so certificate edits are stored before
        /// the selection or the form data changes.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The category link opens the category form only when the form holds a category
                // code; otherwise nothing opens.
                if (itemEvent.ItemUID == "lnkCat")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData masterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData);
                    masterData.LoadFromForm(form);
                    if (!string.IsNullOrEmpty(masterData.U_Category))
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", masterData.IngredientCategory.Code, ObjectTypes.otIngredientCategory);
                }

                // Row is one-based and 0 stands for the header, so only data rows count;
                // certificates of the previous line are saved before the clicked line's
                // certificates (zero-based index Row - 1) are loaded.
                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, (itemEvent.Row - 1));
                }

                // Item "1" is the form's confirm button; certificates are saved first only when it
                // adds or updates a record.
                if (itemEvent.ItemUID == "1")
                {
                    if ((itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE) || itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    }
                }
            }
            catch
            {
                throw;
            }

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData masterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData);
                    masterData.LoadFromForm(form);
                    masterData.Allergens.SetCurrentLine((itemEvent.Row - 1));
                    // The allergen is looked up by its allergen code to find the record Code the
                    // opener needs.
                    if (!string.IsNullOrEmpty(masterData.Allergens.U_AlgCode))
                    {
                        IAllergen algergen = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otAllergen) as IAllergen;
                        algergen.GetByAlgCode(masterData.Allergens.U_AlgCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", algergen.Code, ObjectTypes.otAllergen);

                    }
                }

                // The classification's record Code is looked up in the classification table by its
                // U_Code value; bubbling is then stopped so only this form opens.
                if (itemEvent.ItemUID == "mtxClass")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData masterData =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData);
                    masterData.LoadFromForm(form);
                    masterData.Classifications.SetCurrentLine((itemEvent.Row - 1));
                    if (!string.IsNullOrEmpty(masterData.Classifications.U_ClassCode))
                    {
                        string code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OICS",
                            "U_Code",
                            masterData.Classifications.U_ClassCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", code, ObjectTypes.otIngredientClassifications);
                        SetBubbleEvent(false);
                    }
                }

            }
            catch
            {
                throw;
            }
            
        }

        /// <summary>
        /// Uses the "Load" user data source as a counter of matrix loads to suppress. With "2", the
        /// next two loads are cancelled, leaving "1" and then "0", and the third load goes ahead.
        /// If the value is missing or not a number, the inner catch swallows the error and the load
        /// proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var load = 0;
                try
                {
                    load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                { }
            }
            catch 
            {
                throw;
            }
        }

        /// <summary>
        /// After a watched control changes, the form is read with the extra LoadFromForm flag and
        /// written back, so values derived from the edit show at once.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientMasterData masterData = UdoFactoryClass.CreateDocument(string.Empty,
                           ObjectTypes.otIngredientMasterData) as
                           IIngredientMasterData;
                    try
                    {
                        // The form is frozen during the round trip and unfrozen in finally, so it
                        // does not stay frozen when loading fails.
                        form.Freeze(true);
                        masterData.LoadFromForm(form, true);
                        masterData.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors are shown on the status bar and registered, but not
                        // rethrown, so validation ends normally.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                // Runs on every validate-after event, whether or not a watched control changed.
                IngredientMasterDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);
            }
            catch
            {
                throw;
            }
            
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clearing certificates after each data load keeps certificates from the previously shown
        /// record off the grid.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                IngredientMasterDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Copies selections from the choose-from-list windows into the form. Each branch that
        /// changes data sets the form to update mode unless it is in add mode, where the record is
        /// not yet saved.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                DataTable dTable = cflEvent.SelectedObjects;

                if (dTable != null)
                {
                    // Only the first selected category is used and it is written to offset 0 of
                    // the header data source.
                    if (cflEvent.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        string code = dTable.GetValue("U_Code", 0).ToString();
                        if (!string.IsNullOrEmpty(code))
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, code);
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    // The chosen supplier is written to the specification line the list was opened
                    // from (CFL Row - 1) by round-tripping the document.
                    if (cflEvent.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        var supplier = dTable.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(supplier))
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            IIngredientMasterData masterData =
                            UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData) as
                            IIngredientMasterData;
                            masterData.LoadFromForm(form);
                            masterData.Specifications.SetCurrentLine(cflEvent.Row - 1);
                            masterData.Specifications.U_BPCode = supplier;
                            masterData.LoadToForm(form);
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    // Starting at the line the list was opened from, each selected row's allergen
                    // code is set on the current allergen line and then Add is called.
                    if (cflEvent.ChooseFromListUID == "CFL_AlgCode")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IIngredientMasterData masterData =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData) as
                        IIngredientMasterData;
                        masterData.LoadFromForm(form);
                        masterData.Allergens.SetCurrentLine(cflEvent.Row - 1);
                        for (var row = 0; row < dTable.Rows.Count; row++)
                        {
                            var algCode = dTable.GetValue("U_Code", row).ToString();
                            masterData.Allergens.U_AlgCode = algCode;
                            masterData.Allergens.Add();
                        }
                        masterData.LoadToForm(form);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_ClassCode")
                    {
                        var count = dTable.Rows.Count;
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IIngredientMasterData masterData =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredientMasterData) as
                        IIngredientMasterData;
                        masterData.LoadFromForm(form);
                        for (var row = 0; row < count; row++)
                        {
                            if(row == 0)
                                masterData.Classifications.SetCurrentLine(cflEvent.Row - 1);
                            else
                                masterData.Classifications.SetCurrentLine(masterData.Classifications.Count -1);
                            string clsCode = dTable.GetValue("U_Code", row);
                            if (masterData.Classifications.Count((cls) => cls.U_ClassCode == clsCode) > 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                            }
                            else
                            {
                                if(row > 0 && !string.IsNullOrEmpty(masterData.Classifications.U_ClassCode))
                                    masterData.Classifications.Add();
                                masterData.Classifications.U_ClassCode = clsCode;
                            }
                        }
                        masterData.LoadToForm(form);
                        // Certificates are reloaded for the line the list was opened from, so the
                        // grid matches the classification now on it.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, (itemEvent.Row - 1));
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    // The supplier code and its name, looked up from the business partner table,
                    // go into the certificate data table at the event's Row, which here is used
                    // without the - 1 the matrix branches apply.
                    if (cflEvent.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        var supplier = dTable.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(supplier))
                        {
                            var supplierName = MasterDataHelper.GetMasterDataSingleValue(string.Empty, "OCRD", "CardName", "CardCode", supplier);
                            DataTable certTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            certTable.SetValue("U_BPCode", itemEvent.Row, supplier);
                            certTable.SetValue("colBpName", itemEvent.Row, supplierName);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            
        }

        /// <summary>
        /// The handler takes part only in events from forms whose type matches the one in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            try
            {
                result = itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
            }
            catch
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Double-clicking the attachment cell of the certificate grid copies a chosen file into
        /// the company attachment folder and stores the copy's path on that certificate row.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    var path = Core.Connection.ConnectionHolder.Company.AttachMentPath;
                    // Without an attachment folder there is nowhere to copy to, so an error is
                    // shown and no file dialog opens.
                    if (string.IsNullOrEmpty(path))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }
                    var certFile = Core.UI.FileDialogs.FileDialog.ShowFileDialog();
                    if (!string.IsNullOrEmpty(certFile))
                    {
                        string destinationFile = System.IO.Path.Combine(path, System.IO.Path.GetFileName(certFile));
                        // A file of the same name already in the attachment folder is kept; the
                        // copy gets a numbered name instead, so each certificate keeps its own
                        // file.
                        int copyIndex = 1;
                        // With cert.pdf already present the copy becomes cert_1.pdf, then
                        // cert_2.pdf and so on until a free name is found.
                        while (System.IO.File.Exists(destinationFile))
                            destinationFile = System.IO.Path.Combine(path, System.IO.Path.GetFileNameWithoutExtension(certFile) + "_" + copyIndex++ + System.IO.Path.GetExtension(certFile));
                        // The loop has already picked a name that does not exist, so the overwrite
                        // flag only matters if a file with that name appears before the copy runs.
                        System.IO.File.Copy(certFile, destinationFile, true);
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destinationFile);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
