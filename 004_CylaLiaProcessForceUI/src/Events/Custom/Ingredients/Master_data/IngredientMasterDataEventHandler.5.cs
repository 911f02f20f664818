/*
 * Handles the SAP Business One UI events of the ingredient master data form. Most handlers follow
 * one pattern: create a blank ingredient document through UdoFactoryClass, fill it from the
 * current form with LoadFromForm, change or read a line, then write it back with LoadToForm and
 * switch the form to update mode unless it is in add mode. Certificates live in a separate
 * "dtCerts" data table managed by IngredientMasterDataFormHelper; they are saved before the
 * classification row changes and before item "1" is pressed in add or update mode, reloaded for
 * the selected classification line, and cleared whenever record data loads. Link handlers open the
 * related master data form and call SetBubbleEvent(false) so SAP's default handling is skipped,
 * and a "Load" user data source acts as a countdown of matrix loads to cancel.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    /// <summary>
    /// The form type given here must stay equal to the one checked in HandleEvent, or events are
    /// registered but then rejected.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        public IngredientMasterDataEventHandler() : base()
        {
            // Only a changed value in one of these items triggers the form-to-object-to-form
            // refresh in OnValidateAfter.
            validatingControls = new List<string>
            {
                "tbxCode","mtxAlg","mtxClass","mtxSpec"                
            };
        }
        /// <summary>
        /// Each tab passes its own fixed level (1, 2 or 3) to the form helper, so a new tab needs a
        /// new level here.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tabAllerg")
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm,1,true);                
            if (itemEvent.ItemUID == "tabCer")
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            if (itemEvent.ItemUID == "tabSpec")
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);               
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID=="lnkCat")
            {
                Form form = itemEvent.CurrentForm;
                // The document is read from the form's current values rather than the database, so
                // a category chosen but not yet saved is still followed.
                IIngredientMasterData ingredient = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterData);
                (ingredient as UIUDOBean).LoadFromForm(form);
                // With no category set the link press falls through to default handling and
                // nothing is opened.
                if(!string.IsNullOrEmpty(ingredient.U_Category))
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredient.IngredientCategory.Code, API.Core.ObjectTypes.UIUDOIngredientCategory, false);
            }
            // Row 0 and below are excluded, and Row - 1 turns the 1-based matrix row into a
            // 0-based line index. Certificates are saved before the grid is reloaded for the
            // pressed line.
            if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row>=1)
            {
                IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row-1);
            }
            if (itemEvent.ItemUID == "1")
            {                    
                // In other modes, such as OK or find, there are no pending certificate edits to
                // persist.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                }
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Row - 1 converts the 1-based matrix row into the 0-based allergen line index used by
            // SetCurrentLine.
            if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID=="colAlgCode") 
            {
                Form form = itemEvent.CurrentForm;
                IIngredientMasterData ingredient = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterData);
                (ingredient as UIUDOBean).LoadFromForm(form);
                ingredient.Allergens.SetCurrentLine(itemEvent.Row - 1);
                // An empty line keeps the default link behaviour because the bubble event is left
                // untouched.
                if (!string.IsNullOrEmpty(ingredient.Allergens.U_AlgCode))
                {
                    // The line only stores the allergen's U_AlgCode, while the form opener needs
                    // the record Code, so the allergen is fetched by that code first.
                    var allergen = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterDataAllergen) as IAllergen;
                    allergen.GetByAlgCode(ingredient.Allergens.U_AlgCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", allergen.Code, API.Core.ObjectTypes.UIUDOIngredientMasterDataAllergen, false);
                    // The target form is already open, so stopping the bubble keeps SAP from
                    // running its own link action as well.
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "mtxClass")
            {
                Form form = itemEvent.CurrentForm;
                IIngredientMasterData ingredient = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterData);
                (ingredient as UIUDOBean).LoadFromForm(form);
                ingredient.Classifications.SetCurrentLine(itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(ingredient.Classifications.U_ClassCode))
                {
                    // The classification line holds U_Code. The form needs the record's Code,
                    // which is looked up in @DORBEFEN_OICS.
                    var code = MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", ingredient.Classifications.U_ClassCode);
                    // The looked-up Code is passed on even if the lookup found nothing, since it
                    // is not checked here.
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", code, API.Core.ObjectTypes.UIUDOIngredientClassification, false);
                    SetBubbleEvent(false);
                }
            }
        }
        /// <summary>
        /// Works as a countdown: while "Load" holds a positive number, each matrix load is
        /// cancelled and the number drops by one. For example "2" cancels the next two loads and
        /// leaves "0", after which loads go ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // A missing data source or non-numeric value throws here and is swallowed below,
                // so the load then proceeds normally.
                int Load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                }
            }
            catch (System.Exception)
            {
                
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // Writing the form into a fresh document and straight back refreshes every field
                // that LoadToForm sets. Freezing stops redraws during that, and the finally block
                // unfreezes even after a failure.
                var dummyObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterData) as IIngredientMasterData;
                try
                {
                    form.Freeze(true);
                    (dummyObject as UIUDOBean).LoadFromForm(form);
                    (dummyObject as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ioException)
                {
                    // Errors are both shown on the status bar and registered with the exception
                    // handler, and the handler then continues.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ioException.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ioException.Message, true, ioException);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            // This runs on every validate, including unchanged items and items outside
            // validatingControls.
            IngredientMasterDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);                
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs on each record data load, so the certificate grid never shows the previous
            // record's rows.
            IngredientMasterDataFormHelper.ClearCertificates(itemEvent.CurrentForm);                
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            DataTable selectedObjects = oCFLEvento.SelectedObjects;

            // SelectedObjects is null when the user closes the list without choosing, and then
            // nothing is changed.
            if (selectedObjects != null)
            {
                if (oCFLEvento.ChooseFromListUID == "CFL_IgdCategory")
                {
                    // Only the first selected row is used, and the code goes straight into row 0
                    // of the header data source.
                    string value = selectedObjects.GetValue("U_Code", 0).ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                    Form frm = itemEvent.CurrentForm;
                    frm.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, value);

                    // Add mode is left as is, and any other mode becomes update so the change is
                    // saved on the next press of item "1".
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                }

                if (oCFLEvento.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                {                        
                    string value = selectedObjects.GetValue("CardCode", 0).ToString();
                    if (!string.IsNullOrEmpty(value))
                    {
                    Form frm = itemEvent.CurrentForm;
                        var specification = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterData) as IIngredientMasterData;
                        (specification as UIUDOBean).LoadFromForm(frm);
                        // The BP code is written to the specification line the list was opened
                        // from, with Row - 1 giving its 0-based index.
                        specification.Specifications.SetCurrentLine(oCFLEvento.Row - 1);
                        specification.Specifications.U_BPCode = value;
                        (specification as UIUDOBean).LoadToForm(frm);
                        if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                if (oCFLEvento.ChooseFromListUID == "CFL_AlgCode")
                {
                    Form frm = itemEvent.CurrentForm;
                    var ingredient = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterData) as IIngredientMasterData;
                    (ingredient as UIUDOBean).LoadFromForm(frm);
                    // The first selected code goes into the line the list was opened from, and
                    // Add() is called after every code, including the last.
                    ingredient.Allergens.SetCurrentLine(oCFLEvento.Row-1);
                    for (int i = 0; i < selectedObjects.Rows.Count; i++)
                    {                                                        
                    string allergen = selectedObjects.GetValue("U_Code", i).ToString();
                    ingredient.Allergens.U_AlgCode = allergen;
                        ingredient.Allergens.Add();
                    }
                    (ingredient as UIUDOBean).LoadToForm(frm);
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                if (oCFLEvento.ChooseFromListUID == "CFL_ClassCode")
                {

                    int numRows = selectedObjects.Rows.Count;
                    Form frm = itemEvent.CurrentForm;
                    var ingredient = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UIUDOIngredientMasterData) as IIngredientMasterData;
                    (ingredient as UIUDOBean).LoadFromForm(frm);
                    for (int i = 0; i < numRows; i++)
                    {
                        if (i == 0)
                            ingredient.Classifications.SetCurrentLine(oCFLEvento.Row- 1);
                        else
                            ingredient.Classifications.SetCurrentLine(ingredient.Classifications.Count - 1);

                    string clsCode = selectedObjects.GetValue("U_Code", i);
                        if (ingredient.Classifications.Count(cls => cls.U_ClassCode == clsCode) > 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(ingredient.Classifications.U_ClassCode))
                                ingredient.Classifications.Add();
                            ingredient.Classifications.U_ClassCode = clsCode;
                        }
                    }
                    (ingredient as UIUDOBean).LoadToForm(frm);
                    // The certificates are reloaded for the classification row the list was opened
                    // from.
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                    if (frm.Mode != BoFormMode.fm_ADD_MODE)
                        frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

                #region CERT
                if (oCFLEvento.ChooseFromListUID == "CFL_CERT_BP_CODE")
                {                        
                    string cardCode = selectedObjects.GetValue("CardCode", 0).ToString();
                    if (!string.IsNullOrEmpty(cardCode))
                    {
                        var cardName = MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName", "CardCode", cardCode);
                        var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");                            
                        // Grid rows map straight onto dtCerts rows, so itemEvent.Row is used
                        // without the - 1 applied to matrix rows. The name comes from the business
                        // partner table OCRD so the grid can show it.
                        dataTable.SetValue("U_BPCode", itemEvent.Row, cardCode);
                        dataTable.SetValue("colBpName", itemEvent.Row, cardName);                            
                    }
                }
                #endregion
            }                
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events of every other form type are rejected here.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
            {
                // Attachments can only be stored when the company has an attachment folder set,
                // and otherwise an error is shown and nothing happens.
                string attachmentpath = ConnectionHolder.Company.AttachMentPath;
                if (string.IsNullOrEmpty(attachmentpath))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                    return;
                }
                string sourceFileName = FileDialog.ShowFileDialog();
                if (!string.IsNullOrEmpty(sourceFileName))
                {
                    // The file keeps its original name inside the attachment folder, and Copy with
                    // overwrite true replaces any file of that name already there.
                    string destFileName = System.IO.Path.Combine(attachmentpath, System.IO.Path.GetFileName(sourceFileName));
                    System.IO.File.Copy(sourceFileName, destFileName, true);
                    // The grid stores the copied path and not the source path, and a cancelled
                    // dialog leaves the row unchanged.
                    IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destFileName);
                }
            }
        }
    }
}
