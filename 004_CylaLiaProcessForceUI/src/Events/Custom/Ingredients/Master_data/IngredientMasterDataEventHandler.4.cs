/*
 * Handles the UI events of the form type "DORBEFEN_IgdMasterData", which HandleEvent picks out by
 * FormTypeEx. Most handlers share one pattern: create an ingredient master data document from the
 * factory, read the form into it with LoadFromForm, select a child line (a matrix row minus one),
 * change values, and write everything back with LoadToForm. After a write-back the form is moved
 * to update mode unless it is in add mode. Certificate data is managed by
 * IngredientMasterDataFormHelper, which is cleared after each data load, saved before the
 * classification selection changes or item "1" is pressed, and reloaded for the selected
 * classification line. A "Load" user data source acts as a counter that suppresses a given number
 * of matrix load events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Classifications;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.FileDialogs;
using System.IO;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills the validatingControls list that OnValidateAfter checks, so only the code field
        /// and the allergen, classification and specification matrices trigger a full form refresh
        /// after a change.
        /// </summary>
        public IngredientMasterDataEventHandler()
        : base()
        {
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Each tab UID is tested separately. A pressed tab sets the matching folder index
                // on the form.
                if (itemEvent.ItemUID == "tabAllerg")
                {
                    // Allergens folder is index 1
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
                }
                if (itemEvent.ItemUID == "tabCer")
                {
                    // Associated Certificates folder is index 2
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
                }
                if (itemEvent.ItemUID == "tabSpec")
                {
                    // Specifications folder is index 3.
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The category link opens the category master data form only when U_Category is
                // filled. The key passed is the Code of the related IngredientCategory, not the
                // raw U_Category value.
                if (itemEvent.ItemUID == "lnkCat")
                {
                    Form CurrentForm = itemEvent.CurrentForm;
                    API.Documents.Ingredients.IIngredientMasterData IgdMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData);
                    ((API.Core.UIUDOBean)IgdMasterData).LoadFromForm(CurrentForm);
                    if (!string.IsNullOrEmpty(IgdMasterData.U_Category))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", IgdMasterData.IngredientCategory.Code, API.Core.ObjectTypes.IngredientCategory, false);
                    }
                }
                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                }
                if (itemEvent.ItemUID == "1")
                {
                    // Certificates are saved only when the form is in update or add mode, before
                    // the press is processed further.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }




        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Reading the whole document from the form is what makes the allergen line at row
                // - 1 available. The allergen record is looked up by its U_AlgCode to get the
                // record Code that the opener needs. SetBubbleEvent is not called on this path, so
                // the default link action still runs.
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    Form CurrentForm = itemEvent.CurrentForm;
                    API.Documents.Ingredients.IIngredientMasterData IgdMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData);
                    ((API.Core.UIUDOBean)IgdMasterData).LoadFromForm(CurrentForm);
                    ((API.Core.IUDOChildBean)IgdMasterData.Allergens).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(IgdMasterData.Allergens.U_AlgCode))
                    {
                        IAllergen Allerg = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Allerg) as API.Documents.Ingredients.IAllergen;
                        Allerg.GetByAlgCode(IgdMasterData.Allergens.U_AlgCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", Allerg.Code, API.Core.ObjectTypes.Allerg, false);
                    }
                }
                // Any linked column of the classification matrix opens the classification record.
                // The code is looked up in @DORBEFEN_OICS, and the default link action is stopped so
                // only this form opens. With an empty code the default action still runs.
                if (itemEvent.ItemUID == "mtxClass")
                {
                    Form CurrentForm = itemEvent.CurrentForm;
                    API.Documents.Ingredients.IIngredientMasterData IgdMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData);
                    ((API.Core.UIUDOBean)IgdMasterData).LoadFromForm(CurrentForm);
                    ((API.Core.IUDOChildBean)IgdMasterData.Classifications).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(IgdMasterData.Classifications.U_ClassCode))
                    {
                        // Looks up the Code of the @DORBEFEN_OICS record whose U_Code matches the
                        // line's classification code.
                        var docCode = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OICS", "U_Code", IgdMasterData.Classifications.U_ClassCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", docCode, API.Core.ObjectTypes.Classification, false);
                        SetBubbleEvent(false);
                    }

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        /// <summary>
        /// Consumes the "Load" counter. While it is positive, each matrix load event is cancelled
        /// and the counter goes down by one. For example, 2 cancels the next two loads, leaving "1"
        /// and then "0", after which loads run normally.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // When the value cannot be read or converted, the inner catch absorbs the
                    // error and the load event goes through unchanged.
                    int load = System.Convert.ToInt32((form.DataSources.UserDataSources.Item("Load").Value));
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }

                }
                catch (Exception e1)
                {
                    //explicit exception. Error not handled.
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        public override void OnValidateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Only an actual change in one of the listed controls refreshes the form. The
                // document is read from the form and written straight back, so values derived by
                // the document appear on screen.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {

                    API.Documents.Ingredients.IIngredientMasterData IgdMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                    try
                    {
                        // Freezing before the read and write-back keeps the form from redrawing
                        // partway through. Freeze(false) sits in finally so the form is unfrozen
                        // even when the refresh fails.
                        form.Freeze(true);
                        ((API.Core.UIUDOBean)IgdMasterData).LoadFromForm(form);
                        ((API.Core.UIUDOBean)IgdMasterData).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // A refresh error is shown on the status bar and registered, not rethrown,
                        // so the validate event itself completes.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Runs after every validate event, whether or not a listed control changed.
                IngredientMasterDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // After a record is loaded into the form, the certificate data from the previous
                // record is cleared.
                IngredientMasterDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
            
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var oCFLE = itemEvent.CFL_Event;
                var lProfile = oCFLE.SelectedObjects;
                // A null selection leaves the form untouched, and each branch below is keyed by
                // the choose-from-list UID.
                if (lProfile != null)
                {
                    if (oCFLE.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        string IdtgCategory = (lProfile.GetValue("U_Code", 0)).ToString();
                        if (!string.IsNullOrEmpty(IdtgCategory))
                        {
                            Form CurrentForm = itemEvent.CurrentForm;
                            CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, IdtgCategory);
                            // Any mode other than add, including OK mode, becomes update mode so
                            // the change can be saved.
                            if (CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    if (oCFLE.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        // Only the first selected business partner is used. It is written to the
                        // specification line at the CFL row minus one, and the document is then
                        // written back to the form.
                        string BPCode = (lProfile.GetValue("CardCode", 0)).ToString();
                        if (!string.IsNullOrEmpty(BPCode))
                        {
                            Form CurrentForm = itemEvent.CurrentForm;
                            API.Documents.Ingredients.IIngredientMasterData IgdMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                            ((API.Core.UIUDOBean)IgdMasterData).LoadFromForm(CurrentForm);

                            ((API.Core.IUDOChildBean)IgdMasterData.Specifications).SetCurrentLine(oCFLE.Row - 1);
                            IgdMasterData.Specifications.U_BPCode = BPCode;

                            ((API.Core.UIUDOBean)IgdMasterData).LoadToForm(CurrentForm);
                            if (CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                                CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    // Multi-selection is supported: the allergen line is set to the CFL row minus
                    // one, then each selected U_Code is written to the current allergen line and
                    // followed by Add(). Unlike the other branches, empty codes are not filtered.
                    if (oCFLE.ChooseFromListUID == "CFL_AlgCode")
                    {
                        Form CurrentForm = itemEvent.CurrentForm;
                        API.Documents.Ingredients.IIngredientMasterData IgdMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                        ((API.Core.UIUDOBean)IgdMasterData).LoadFromForm(CurrentForm);
                        ((API.Core.IUDOChildBean)IgdMasterData.Allergens).SetCurrentLine(oCFLE.Row - 1);
                        for (int i = 0; i < lProfile.Rows.Count; i++)
                        {
                            string AlgCode = (lProfile.GetValue("U_Code", i)).ToString();
                            IgdMasterData.Allergens.U_AlgCode = AlgCode;
                            ((API.Core.IUDOChildBean)IgdMasterData.Allergens).Add();

                        }
                        ((API.Core.UIUDOBean)IgdMasterData).LoadToForm(CurrentForm);
                        if (CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                            CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (oCFLE.ChooseFromListUID == "CFL_ClassCode")
                    {
                        int count = lProfile.Rows.Count;
                        Form CurrentForm = itemEvent.CurrentForm;
                        API.Documents.Ingredients.IIngredientMasterData IgdMasterData = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                        ((API.Core.UIUDOBean)IgdMasterData).LoadFromForm(CurrentForm);
                        for (int i = 0; i < count; i++)
                        {
                            if (i == 0)
                                ((API.Core.IUDOChildBean)IgdMasterData.Classifications).SetCurrentLine(oCFLE.Row - 1);
                            else
                            {
                                ((API.Core.IUDOChildBean)IgdMasterData.Classifications).SetCurrentLine(((API.Core.IUDOChildBean)IgdMasterData.Classifications).Count - 1);
                            }
                            string clsCode = lProfile.GetValue("U_Code", i);

                            // Any code already present on any classification line is reported and
                            // skipped. Because this check comes before Add(), a skipped code never
                            // creates an empty line.
                            if (IgdMasterData.Classifications.Count(cls => cls.U_ClassCode == clsCode) > 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                                continue;
                            }

                            // Add() is only called for later codes when the current line already
                            // holds a code, so an empty trailing line is reused rather than
                            // followed by another.
                            if (i > 0 && !string.IsNullOrEmpty(IgdMasterData.Classifications.U_ClassCode))
                                ((API.Core.IUDOChildBean)IgdMasterData.Classifications).Add();
                            IgdMasterData.Classifications.U_ClassCode = clsCode;
                        }

                        ((API.Core.UIUDOBean)IgdMasterData).LoadToForm(CurrentForm);

                        // After the write-back, certificates are reloaded for the event row minus
                        // one.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);

                        if (CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                            CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    if (oCFLE.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        string BPCode = (lProfile.GetValue("CardCode", 0)).ToString();
                        if (!string.IsNullOrEmpty(BPCode))
                        {
                            // The business partner name is read from OCRD by CardCode. Code and
                            // name are then written to the certificate data table at the event
                            // row, without the minus-one shift used for matrix rows.
                            string BPName = MasterDataHelper.GetMasterDataSingleValue(string.Empty, "OCRD", "CardName", "CardCode", BPCode);
                            var dtCerts = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            dtCerts.SetValue("U_BPCode", itemEvent.Row, BPCode);
                            dtCerts.SetValue("colBpName", itemEvent.Row, BPName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }



        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
        }




        public override void OnDoubleClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only a double-click in the certificate grid's U_Attachment column is handled.
                // Without a company attachment folder, an error is shown and nothing else happens.
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    string attachmentPath = ConnectionHolder.Company.AttachMentPath;
                    if (string.IsNullOrEmpty(attachmentPath))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }
                    // An empty dialog result means no file was picked, and the row stays
                    // unchanged.
                    string srcFile = FileDialog.ShowFileDialog();
                    if (!string.IsNullOrEmpty(srcFile))
                    {
                        // The file keeps its name and moves into the attachment folder. For
                        // example, D:\in\cert.pdf becomes <folder>\cert.pdf, overwriting any file
                        // with that name. The copied path, not the source, is stored on the
                        // certificate row.
                        string targetFile = Path.Combine(attachmentPath, Path.GetFileName(srcFile));
                        File.Copy(srcFile, targetFile, true);
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, targetFile);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
