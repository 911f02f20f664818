/*
 * Handles the ingredient master data form's events: tab switching, link buttons that open related
 * master data forms, choose-from-list picks that fill header, allergen, classification and
 * specification lines, and the certificate grid. Most handlers use the same round trip. They
 * create an ingredient document from the factory, read the form into it with LoadFromForm, change
 * it, write it back with LoadToForm, and then set the form to update mode unless it is in add
 * mode. Certificates go through the helper aliased UDF. They are saved before the selected
 * classification row changes and before item "1" runs in add or update mode, cleared after each
 * data load, and given a new line after every validate.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FileDialogs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UDF = CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientMasterDataFormHelper;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the items whose changed values cause OnValidateAfter to reload the whole form from
        /// the document. Validating any other item skips that reload.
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
        /// Each tab item selects its own pane level: allergens 1, certificates 2, specifications 3.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "tabAllerg")
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
            if (itemEvent.ItemUID == "tabCer")
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
            if (itemEvent.ItemUID == "tabSpec")
                IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The category link opens the category master data form only when the ingredient read
            // from the form has a U_Category. The form is opened by the code of the linked
            // category record.
            if (itemEvent.ItemUID == "lnkCat")
            {
                var form = itemEvent.CurrentForm;
                API.Documents.Ingredients.IIngredientMasterData ingredient = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData);
                (ingredient as API.Core.UIUDOBean).LoadFromForm(form);
                if (!string.IsNullOrEmpty(ingredient.U_Category))
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredient.IngredientCategory.Code, API.Core.ObjectTypes.IngredientCategoryMasterData, false);
            }
            // Row 0 is excluded, so only data rows 1 and up are handled. The certificates shown
            // now are saved before the pressed row's certificates are loaded, so edits to the
            // previous classification are kept. Row - 1 turns the 1-based matrix row into a
            // 0-based line index.
            if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
            {
                UDF.SaveCertificates(itemEvent.CurrentForm);
                UDF.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
            }
            // Item "1" is the form's standard Add/Update button. Certificates are saved only when
            // the form is about to add or update, not in find or OK mode.
            if (itemEvent.ItemUID == "1")
            {
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE
                    || itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    UDF.SaveCertificates(itemEvent.CurrentForm);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
            {
                var form = itemEvent.CurrentForm;
                API.Documents.Ingredients.IIngredientMasterData ingredient = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData);
                (ingredient as API.Core.UIUDOBean).LoadFromForm(form);
                // Moves the allergen lines to the pressed row, using the same 1-based to 0-based
                // shift as elsewhere.
                ingredient.Allergens.SetCurrentLine(itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(ingredient.Allergens.U_AlgCode))
                {
                    API.Documents.Ingredients.IAllergen allergen = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Allergen) as API.Documents.Ingredients.IAllergen;
                    // The matrix holds the allergen's U_Code, but the form must be opened by the
                    // allergen record's Code, so the record is looked up by its allergen code
                    // first.
                    allergen.GetByAlgCode(ingredient.Allergens.U_AlgCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", allergen.Code, API.Core.ObjectTypes.Allergen, false);
                }
            }

            if (itemEvent.ItemUID == "mtxClass")
            {
                var form = itemEvent.CurrentForm;
                API.Documents.Ingredients.IIngredientMasterData ingredient = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData);
                (ingredient as API.Core.UIUDOBean).LoadFromForm(form);
                ingredient.Classifications.SetCurrentLine(itemEvent.Row - 1);
                if (!string.IsNullOrEmpty(ingredient.Classifications.U_ClassCode))
                {
                    // Looks up the Code in table @DORBEFEN_OICS whose U_Code equals the line's
                    // class code. That Code is the key used to open the category setting form.
                    var category = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OICS", "U_Code", ingredient.Classifications.U_ClassCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", category, API.Core.ObjectTypes.IngredientCategorySetting, false);
                    // Stops the standard link handling, but only when a class code was present and
                    // the form was opened.
                    SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// The user data source "Load" counts how many upcoming matrix loads to suppress. For
        /// example, a value of "2" blocks the next two loads and ends at "0". If the value is empty
        /// or not a number, the conversion throws, the exception is ignored and the load goes
        /// ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                int val = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (val > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (val - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // The reload runs only for a real change on one of the listed items. Reading the form
            // into the document and writing it straight back redraws the form with whatever the
            // document sets when it loads.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var ingredient = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                try
                {
                    // Freezing prevents repeated redraws during the rewrite. The finally block
                    // unfreezes the form even when the load fails, so the form is never left
                    // frozen.
                    form.Freeze(true);
                    (ingredient as API.Core.UIUDOBean).LoadFromForm(form);
                    (ingredient as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            // Runs after every validate on this form, whatever item it came from and whether or
            // not it changed.
            UDF.AddNewCertificateLine(itemEvent.CurrentForm);
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clears the certificate grid after a record loads, so certificates from the
            // previously shown record do not stay visible.
            UDF.ClearCertificates(itemEvent.CurrentForm);
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            var sdt = cfl.SelectedObjects;

            // SelectedObjects is null when nothing was chosen, and then every branch is skipped.
            if (sdt != null)
            {
                if (cfl.ChooseFromListUID == "CFL_IgdCategory")
                {
                    // Only the first selected row is used for the category.
                    string category = sdt.GetValue("U_Code", 0).ToString();
                    if (!string.IsNullOrEmpty(category))
                    {
                        var form = itemEvent.CurrentForm;
                        // Writes straight into row 0 of the header data source, without the
                        // document round trip.
                        form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, category);
                        // Add mode is kept. Any other mode is switched to update so the change can
                        // be saved.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }

                if (cfl.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                {
                    string cardCode = sdt.GetValue("CardCode", 0).ToString();
                    if (!string.IsNullOrEmpty(cardCode))
                    {

                        var form = itemEvent.CurrentForm;
                        var ingredient = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                        (ingredient as API.Core.UIUDOBean).LoadFromForm(form);
                        // The business partner goes onto the specification line at the list's
                        // 0-based row, cfl.Row - 1.
                        ingredient.Specifications.SetCurrentLine(cfl.Row - 1);
                        ingredient.Specifications.U_BPCode = cardCode;
                        (ingredient as API.Core.UIUDOBean).LoadToForm(form);
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }

                if (cfl.ChooseFromListUID == "CFL_AlgCode")
                {
                    var form = itemEvent.CurrentForm;
                    var ingredient = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                    (ingredient as API.Core.UIUDOBean).LoadFromForm(form);
                    // The first selected code is written to the pressed allergen line, and Add()
                    // is called after each code, including the last one.
                    ingredient.Allergens.SetCurrentLine(cfl.Row - 1);

                    for (int i = 0; i < sdt.Rows.Count; i++)
                    {
                        string algCode = sdt.GetValue("U_Code", i).ToString();
                        ingredient.Allergens.U_AlgCode = algCode;
                        ingredient.Allergens.Add();
                    }
                    (ingredient as API.Core.UIUDOBean).LoadToForm(form);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }

                if (cfl.ChooseFromListUID == "CFL_ClassCode")
                {
                    int cnt = sdt.Rows.Count;

                    var form = itemEvent.CurrentForm;
                    var ingredient = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientMasterData) as API.Documents.Ingredients.IIngredientMasterData;
                    (ingredient as API.Core.UIUDOBean).LoadFromForm(form);
                    // The first selection goes onto the pressed line and each later one onto the
                    // last line. For example, pressing empty row 3 and picking A then B puts A on
                    // index 2. B then lands on the last line, after Add() appends a line if the
                    // last line already has a code.
                    for (int i = 0; i < cnt; i++)
                    {
                        if (i == 0)
                            ingredient.Classifications.SetCurrentLine(cfl.Row - 1);
                        else
                            ingredient.Classifications.SetCurrentLine(ingredient.Classifications.Count - 1);
                        string clsCode = sdt.GetValue("U_Code", i);
                        // The duplicate check looks at every classification line, including those
                        // filled earlier in this loop. A code already present is reported and
                        // skipped, and no line is added for it.
                        if (ingredient.Classifications.Count(cls => cls.U_ClassCode == clsCode) > 0)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                            continue;
                        }

                        if (!string.IsNullOrEmpty(ingredient.Classifications.U_ClassCode))
                            ingredient.Classifications.Add();
                        ingredient.Classifications.U_ClassCode = clsCode;
                    }
                    (ingredient as API.Core.UIUDOBean).LoadToForm(form);
                    // Reloads the certificates for the pressed classification line after the form
                    // has been rewritten.
                    UDF.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }

                if (cfl.ChooseFromListUID == "CFL_CERT_BP_CODE")
                {
                    string cardCode = sdt.GetValue("CardCode", 0).ToString();
                    if (!string.IsNullOrEmpty(cardCode))
                    {
                        // Reads the partner's name from OCRD, so the grid shows the name next to
                        // the code. Both values go into the dtCerts row at itemEvent.Row as given,
                        // without a 1-based to 0-based shift.
                        var cardName = MasterDataHelper.GetMasterDataSingleValue(string.Empty, "OCRD", "CardName", "CardCode", cardCode);
                        var dtCerts = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                        dtCerts.SetValue("U_BPCode", itemEvent.Row, cardCode);
                        dtCerts.SetValue("colBpName", itemEvent.Row, cardName);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms of the ingredient master data type.
            return itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Double-clicking the attachment column picks a file and copies it into the company
            // attachment folder. Without a configured folder, only an error is shown.
            if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
            {
                var companyAttachmentFolderPath = ConnectionHolder.Company.AttachMentPath;
                if (string.IsNullOrEmpty(companyAttachmentFolderPath))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                    return;
                }
                string fileName = FileDialog.ShowFileDialog();
                if (!string.IsNullOrEmpty(fileName))
                {
                    // Only the file name is kept. Copying with overwrite on replaces any file of
                    // the same name already in the folder, and the grid stores the new full path.
                    string destination = Path.Combine(companyAttachmentFolderPath, Path.GetFileName(fileName));
                    File.Copy(fileName, destination, true);
                    UDF.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destination);
                }
            }
        }
    }
}
