/*
 * Handles UI events for the ingredient master-data form: tab switching, opening linked master-data
 * records, Choose From List selections, validation refreshes and certificate attachments. Most
 * handlers build a fresh ingredient bean from UdoFactoryClass, load it from the form, change the
 * current child line and write it back with LoadToForm. Each such change then switches the form to
 * update mode unless it is in add mode. Certificates live in the "dtCerts" data table and are
 * handled through IngredientMasterDataFormHelper: saved before a different classification row is
 * selected or "1" is pressed, loaded for the chosen classification line and cleared after record
 * data loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Exceptions.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Core.InfoBox;
using CylaLia.ProcessForce.UI.Core.UserFields;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Core.UDO.Ingredients;
using CylaLia.ProcessForce.UI.Core.Extensions;
using CylaLia.ProcessForce.UI.Forms.Base;
using SAPbouiCOM.Framework;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.FileDialogs;
using System.IO;
using CylaLia.Core.Connection;

using PostSharp.Patterns.Diagnostics;
using static PostSharp.Patterns.Diagnostics.FormattedMessageBuilder;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    using SAPbouiCOM.Framework;

    /// <summary>
    /// The attribute carries the same form type that HandleEvent compares against, so only that
    /// form's events reach this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Fills validatingControls with the code field and the three matrices; OnValidateAfter
        /// refreshes the whole form only when one of these items reports a change.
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
        /// Each tab press sets both folder and pane level: allergens to 1, certificates to 2,
        /// specifications to 3; any other item does nothing here.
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
            try
            {
                // The category link opens the category form keyed by the bean's
                // IngredientCategory.Code, and only when the category field on the form is filled.
                if (itemEvent.ItemUID == "lnkCat")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData);
                    (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(ingredientMasterData.U_Category))
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", ingredientMasterData.IngredientCategory.Code, ObjectTypes.IgdCategory);
                }
                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                }

                // Button "1" is pressed before the form's own add or update runs, so the
                // certificate grid is saved first, but only in those two modes.
                if (itemEvent.ItemUID == "1")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_UPDATE_MODE || itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                        IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the allergen code column opens a linked form; other link columns of this
                // matrix fall through.
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData);
                    (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                    (ingredientMasterData.Allergens as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ingredientMasterData.Allergens.U_AlgCode))
                    {
                        // The line stores an allergen code, not the allergen record key, so the
                        // allergen is looked up by code first and then opened by its Code.
                        IAllergen allergen = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                        allergen.GetByAlgCode(ingredientMasterData.Allergens.U_AlgCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", allergen.Code, ObjectTypes.Allergen);

                    }
                }
                if (itemEvent.ItemUID == "mtxClass")
                {
                    var form = itemEvent.CurrentForm;
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData);
                    (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                    (ingredientMasterData.Classifications as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(ingredientMasterData.Classifications.U_ClassCode))
                    {
                        // The classification key is found by matching U_Code in the @DORBEFEN_OICS
                        // table to the line's class code.
                        var code = MasterDataHelper.GetMasterDataCode(string.Empty, "@DORBEFEN_OICS", "U_Code", ingredientMasterData.Classifications.U_ClassCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", code, ObjectTypes.IgdClass);
                        // Cancelling the event here stops the default link action after the
                        // classification form has been opened.
                        SetBubbleEvent(false);
                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The "Load" user data source works as a countdown: while it is above zero, each matrix
        /// load is cancelled and the value drops by one, so "2" blocks the next two loads and later
        /// ones proceed. A missing data source or a non-numeric value ends up in the empty inner
        /// catch, and the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                int count;
                try
                {
                    count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (count > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form itemEventForm = itemEvent.CurrentForm;


                // The refresh runs only for changed items in validatingControls; loading the form
                // into the bean and straight back rewrites the form from the bean's view of the
                // data.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                    try
                    {
                        // Freezing stops redraws during the round trip; the finally block
                        // unfreezes even when loading fails.
                        itemEventForm.Freeze(true);
                        (ingredientMasterData as UIUDOBean).LoadFromForm(itemEventForm);
                        (ingredientMasterData as UIUDOBean).LoadToForm(itemEventForm);
                    }
                    catch (Exception ex)
                    {
                        // Refresh errors are shown on the status bar and registered, and not
                        // rethrown, so the certificate line step below still runs.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);

                    }
                    finally
                    {
                        itemEventForm.Freeze(false);
                    }
                }

                // This is called after every validate event for this form, whether or not anything
                // changed.
                IngredientMasterDataFormHelper.AddNewCertificateLine(itemEvent.CurrentForm);
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // After record data loads, the certificate grid is emptied; certificates appear
                // again only when a classification row is chosen.
                IngredientMasterDataFormHelper.ClearCertificates(itemEvent.CurrentForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                var cflList = cflEvent.SelectedObjects;

                // A null selection ends the handler with no change.
                if (cflList != null)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        // Only the first selected row is used; the category code goes into row 0
                        // of the header data source.
                        string itemCode = cflList.GetValue("U_Code", 0).ToString();
                        if (!string.IsNullOrEmpty(itemCode))
                        {
                            var formEvent = itemEvent.CurrentForm;
                            formEvent.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, itemCode);
                            // Moving to update mode lets "1" save the change, and add mode is left
                            // alone so a new record stays new.
                            if (formEvent.Mode != BoFormMode.fm_ADD_MODE)
                                formEvent.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    if (cflEvent.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        string bpCode = cflList.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(bpCode))
                        {
                            var form = itemEvent.CurrentForm;
                            IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                            (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                            (ingredientMasterData.Specifications as IUDOChildBean).SetCurrentLine(cflEvent.Row - 1);
                            ingredientMasterData.Specifications.U_BPCode = bpCode;
                            (ingredientMasterData as UIUDOBean).LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_AlgCode")
                    {
                        var form = itemEvent.CurrentForm;
                        IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                        (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                        (ingredientMasterData.Allergens as IUDOChildBean).SetCurrentLine(cflEvent.Row - 1);
                        // Every selected allergen code is written to the current allergen line and
                        // Add is called after each one, so a multi-select fills several lines.
                        for (int i = 0; i < cflList.Rows.Count; i++)
                        {
                            string algCode = cflList.GetValue("U_Code", i).ToString();
                            ingredientMasterData.Allergens.U_AlgCode = algCode;
                            (ingredientMasterData.Allergens as IUDOChildBean).Add();
                        }

                        (ingredientMasterData as UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }


                    // The first selection goes to the clicked line, and each later one goes to the
                    // last line of the classification collection.
                    if (cflEvent.ChooseFromListUID == "CFL_ClassCode")
                    {
                        var cnt = cflList.Rows.Count;
                        var form = itemEvent.CurrentForm;
                        IIngredientMasterData ingredientMasterData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IgdMasterData) as IIngredientMasterData;
                        (ingredientMasterData as UIUDOBean).LoadFromForm(form);
                        for (int i = 0; i < cnt; i++)
                        {
                            if (i == 0)
                                (ingredientMasterData.Classifications as IUDOChildBean).SetCurrentLine(cflEvent.Row - 1);
                            else
                                (ingredientMasterData.Classifications as IUDOChildBean).SetCurrentLine((ingredientMasterData.Classifications as IUDOChildBean).Count - 1);

                            string clsCode = cflList.GetValue("U_Code", i).ToString();
                            // A code already present on any classification line is reported and
                            // skipped, so it is never written twice. For example, picking A and B
                            // where A already exists skips A with an error and writes only B.
                            if (ingredientMasterData.Classifications.Where(cls => cls.U_ClassCode == clsCode).Count() > 0)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                                continue;
                            }
                            // A new line is added only for second and later selections, and only
                            // when the last line already holds a code, so an empty trailing line
                            // is reused.
                            if (i > 0 && !string.IsNullOrEmpty(ingredientMasterData.Classifications.U_ClassCode))
                            {
                                (ingredientMasterData.Classifications as IUDOChildBean).Add();
                            }

                            ingredientMasterData.Classifications.U_ClassCode = clsCode;

                        }

                        (ingredientMasterData as UIUDOBean).LoadToForm(form);
                        // Certificates are then loaded for the clicked line, using the same
                        // 1-based to 0-based shift as the matrix press.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        // Only the first selected partner is used, and an empty code changes
                        // nothing.
                        string bpCode = cflList.GetValue("CardCode", 0).ToString();
                        if (!string.IsNullOrEmpty(bpCode))
                        {
                            // The partner name is read from OCRD by card code so the grid can show
                            // it beside the code.
                            var bpName = MasterDataHelper.GetMasterDataSingleValue(string.Empty, "OCRD", "CardName", "CardCode", bpCode);

                            var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");

                            // The event row is written to the data table as is, with no
                            // subtraction, unlike the matrix cases above.
                            dataTable.SetValue("U_BPCode", itemEvent.Row, bpCode);

                            dataTable.SetValue("colBpName", itemEvent.Row, bpName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Returns true only for this form type, which keeps every handler above from running on
        /// other forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            return itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Double-clicking the attachment column of the certificate grid picks a file and
                // copies it into the company attachment folder.
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    var baseFolder = ConnectionHolder.Company.AttachMentPath;
                    // Without an attachment folder, the error is shown and no file dialog opens.
                    if (string.IsNullOrEmpty(baseFolder))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }
                    var filePath = FileDialog.ShowFileDialog();
                    // An empty path from the dialog means no file was chosen, so nothing is
                    // copied.
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // Only the file name is kept, so "D:\in\cert.pdf" with base "E:\att"
                        // becomes "E:\att\cert.pdf". A file with that name already in the folder
                        // is overwritten.
                        var destinationFilePath = Path.Combine(baseFolder, Path.GetFileName(filePath));
                        File.Copy(filePath, destinationFilePath, overwrite: true);

                        // The copied path, not the source path, is stored on the certificate row.
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, destinationFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
