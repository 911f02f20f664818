/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_IgdMasterData": tab
 * switching, links to related master data forms, choose-from-list selections and certificate
 * attachments. Most handlers read the form into a new ingredient master data document from the UDO
 * factory, change the document, and write it back to the form. After such a write they switch the
 * form to update mode unless it is in add mode. Certificate rows are kept by helper calls: saved
 * before the classification line changes or before item "1" is processed, loaded for one
 * classification line, and cleared whenever record data loads. A "Load" user data source counts
 * matrix load events that are still to be cancelled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using System;
using System.IO;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        public IngredientMasterDataEventHandler()
        {
            // These item UIDs are the only ones whose changed values trigger the form refresh in
            // OnValidateAfter.
            validatingControls = new System.Collections.Generic.List<string>();
            this.validatingControls.Add("tbxCode");
            this.validatingControls.Add("mtxAlg");
            this.validatingControls.Add("mtxClass");
            this.validatingControls.Add("mtxSpec");
        }

        /// <summary>
        /// Each tab press sets a fixed folder and pane level: allergens 1, certificates 2,
        /// specifications 3; any other item is ignored.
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
                // A bare throw rethrows with the original stack trace, so this catch adds no
                // handling; every handler below uses the same pattern.
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The category link opens the category form only when the header has a U_Category
                // value, and it passes the code taken from the document's IngredientCategory.
                if (itemEvent.ItemUID == "lnkCat")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData);
                    (doc as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(doc.U_Category))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", doc.IngredientCategory.Code, ObjectTypes.IngredientCategories, false);
                    }
                }

                if (itemEvent.ItemUID == "mtxClass")
                {
                    // Matrix rows are 1-based, so Row values below 1 are ignored. The certificates
                    // of the line shown so far are saved first, then those of the pressed line are
                    // loaded at index Row - 1; pressing row 3 loads index 2.
                    if (itemEvent.Row >= 1)
                    {
                        IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                    }
                }

                if (itemEvent.ItemUID == "1")
                {
                    // In add or update mode, pending certificate edits are saved into the form
                    // before item "1" is processed further; in other modes nothing is saved.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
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
                // For the allergen code link, the child line is set to Row - 1 and the allergen
                // record is looked up by its code, because the form opener needs the record's
                // Code.
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData);
                    (doc as UIUDOBean).LoadFromForm(form);

                    (doc.Allergens as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(doc.Allergens.U_AlgCode))
                    {
                        var io = UdoFactoryClass.CreateDocument("", ObjectTypes.Allergens) as IAllergen;
                        io.GetByAlgCode(doc.Allergens.U_AlgCode);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", io.Code, ObjectTypes.Allergens, false);
                    }
                }

                if (itemEvent.ItemUID == "mtxClass")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData);
                    (doc as UIUDOBean).LoadFromForm(form);

                    (doc.Classifications as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                    {
                        // The matrix stores the classification's U_Code, but the form opener needs
                        // the record key, so the key is looked up in @DORBEFEN_OICS first.
                        var clsCode = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", doc.Classifications.U_ClassCode);
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS",
                            clsCode, ObjectTypes.IngredientClassifications, false);
                        // Cancelling the bubble stops the default link handling so only the custom
                        // opener runs; the allergen branch above does not cancel it.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                int loadFlag;
                try
                {
                    // A positive counter cancels this matrix load and lowers the counter by one: a
                    // value of "2" cancels the next two loads, storing "1" and then "0". An empty
                    // or non-numeric value, or a missing data source, throws and is swallowed, so
                    // the load goes on.
                    loadFlag = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadFlag > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadFlag - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Only a changed value in one of the listed controls starts the refresh, which
                // reads the whole form into the document and writes it straight back. The form is
                // frozen during the round trip, and the finally block unfreezes it even when the
                // round trip fails.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                    try
                    {
                        form.Freeze(true);
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh is shown on the status bar and registered, and the
                        // handler goes on without rethrowing.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                // This call runs after every validate event on the form, whether or not the item
                // is listed or its value changed.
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

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Certificate data is cleared each time record data is loaded into the form; it is
                // filled again per classification line through LoadCertificatesForSelectedLines.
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

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cfl = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
                SAPbouiCOM.DataTable table = cfl.SelectedObjects;
                // When SelectedObjects is null, no branch runs and the form stays unchanged.
                if (table != null)
                {
                    if (cfl.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        // Only the first selected row is used; its code goes into row 0 of the
                        // header data source @DORBEFEN_OIMD.
                        string code = table.GetValue("U_Code", 0).ToString();
                        if (!string.IsNullOrEmpty(code))
                        {
                            var form = itemEvent.CurrentForm;
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, code);
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cfl.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        // The chosen CardCode is written to the specification line at cfl.Row - 1,
                        // and the whole document is then written back to the form.
                        string cardCode = table.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            var form = itemEvent.CurrentForm;
                            var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                            (doc as UIUDOBean).LoadFromForm(form);

                            (doc.Specifications as IUDOChildBean).SetCurrentLine(cfl.Row - 1);
                            doc.Specifications.U_BPCode = cardCode;
                            (doc as UIUDOBean).LoadToForm(form);
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cfl.ChooseFromListUID == "CFL_AlgCode")
                    {
                        var form = itemEvent.CurrentForm;
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                        (doc as UIUDOBean).LoadFromForm(form);

                        (doc.Allergens as IUDOChildBean).SetCurrentLine(cfl.Row - 1);

                        // Each selected allergen code is set on the current line and then followed
                        // by a call to Add, so selecting several codes makes one Add call per
                        // code.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            string algCode = table.GetValue("U_Code", i).ToString();
                            doc.Allergens.U_AlgCode = algCode;
                            (doc.Allergens as IUDOChildBean).Add();
                        }
                        (doc as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cfl.ChooseFromListUID == "CFL_ClassCode")
                    {
                        int countRow = table.Rows.Count;
                        var form = itemEvent.CurrentForm;
                        var doc = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                        (doc as UIUDOBean).LoadFromForm(form);

                        // The first selected code goes to the pressed line at cfl.Row - 1, and
                        // each later code to the last line. A code already present in any
                        // classification line is reported and skipped.
                        for (int row = 0; row < countRow; row++)
                        {
                            if (row == 0)
                                (doc.Classifications as IUDOChildBean).SetCurrentLine(cfl.Row - 1);
                            else
                                (doc.Classifications as IUDOChildBean).SetCurrentLine((doc.Classifications as IUDOChildBean).Count - 1);


                            string clsCode = table.GetValue("U_Code", row).ToString();

                            if (doc.Classifications.Count((cls) => cls.U_ClassCode == clsCode) > 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", new object[] { clsCode });
                                continue;
                            }
                            // Add is only called when the current line already has a code, so an
                            // empty line is reused. With lines [X, empty] and Y, Z chosen on row
                            // 2, Y fills index 1, then the last line (Y) is not empty, so Add runs
                            // before Z is written.
                            if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                              (doc.Classifications as IUDOChildBean).Add();
                            doc.Classifications.U_ClassCode = clsCode;
                        }

                        (doc as UIUDOBean).LoadToForm(form);
                        // Certificates are loaded using itemEvent.Row - 1 rather than cfl.Row.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cfl.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        string cardCode = table.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(cardCode))
                        {
                            // The business partner name is read from OCRD by CardCode. Code and
                            // name are then written to the dtCerts table at itemEvent.Row, used as
                            // is as the DataTable row index.
                            var bpName = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", cardCode);
                            var dataSource = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            dataSource.SetValue("U_BPCode", itemEvent.Row, cardCode);
                            dataSource.SetValue("colBpName", itemEvent.Row, bpName);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for events whose FormTypeEx is "DORBEFEN_IgdMasterData".
                bool result = itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
                return result;
            }
            catch
            {
                throw;
            }
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A double-click on the attachment column first needs a company attachment path.
                // Without one it shows an error and returns before any file dialog opens.
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    var attachmentPath = ConnectionHolder.Company.AttachMentPath;
                    if (string.IsNullOrEmpty(attachmentPath))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }
                    var selectedFilePath = FileDialog.ShowFileDialog();
                    // A cancelled dialog returns an empty path, and then nothing is copied or
                    // stored.
                    if (!string.IsNullOrEmpty(selectedFilePath))
                    {
                        // The file is copied under its own name into the company attachment folder.
                        // If a file with that name already exists, a numbered suffix is added. The
                        // stored path points to the copy, not to the source.
                        var newPath = Path.Combine(attachmentPath, Path.GetFileName(selectedFilePath));
                        // If report.pdf already exists, the copy tries report_1.pdf, then
                        // report_2.pdf, and so on until a free name is found; File.Copy is called
                        // with overwrite false.
                        int copyIndex = 1;
                        while (File.Exists(newPath))
                            newPath = Path.Combine(attachmentPath, Path.GetFileNameWithoutExtension(selectedFilePath) + "_" + copyIndex++ + Path.GetExtension(selectedFilePath));
                        File.Copy(selectedFilePath, newPath, false);
                        // The helper stores the copied file's path in the grid row that was
                        // double-clicked.
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, newPath);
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
