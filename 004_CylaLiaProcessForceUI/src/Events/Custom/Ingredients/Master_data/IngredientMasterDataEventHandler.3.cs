/*
 * Handles SAP Business One UI item events for the ingredient master data form: tab switching,
 * links to related master data forms, choose-from-list selections, refresh after validation,
 * certificate lines and certificate attachments. Most handlers use the same round trip: create an
 * ingredient document through UdoFactoryClass, read the form into it with LoadFromForm, move to
 * the matrix line named by the event, change it, write it back with LoadToForm, then set update
 * mode unless the form is adding. Certificates are handled through IngredientMasterDataFormHelper,
 * which saves them, reloads them for the selected classification line, clears them after a data
 * load and adds a new line after each validation. A numeric "Load" user data source works as a
 * countdown that suppresses matrix-load events.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdMasterData")]
    internal class IngredientMasterDataEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the items whose changed values make OnValidateAfter refresh the whole form from
        /// its document.
        /// </summary>
        public IngredientMasterDataEventHandler() : base()
        {
            validatingControls = new List<string>();
            validatingControls.Add("tbxCode");
            validatingControls.Add("mtxAlg");
            validatingControls.Add("mtxClass");
            validatingControls.Add("mtxSpec");
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Each tab sets its own folder and pane level (allergens 1, certificates 2,
                // specifications 3), then returns so the remaining item checks are skipped.
                if (itemEvent.ItemUID == "tabAllerg")
                {
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 1, true);
                    return;
                }

                if (itemEvent.ItemUID == "tabCer")
                {
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 2, true);
                    return;
                }

                if (itemEvent.ItemUID == "tabSpec")
                {
                    IngredientMasterDataForm.SetFolderAndPaneLevel(itemEvent.CurrentForm, 3, true);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "lnkCat")
                {
                    Form form = itemEvent.CurrentForm;
                    // Reads the current, possibly unsaved, form values into a document so the
                    // category can be read. The category form opens only when U_Category holds a
                    // value, using the code of the linked category object.
                    IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIGD);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!string.IsNullOrEmpty(doc.U_Category))
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTIGC", doc.IngredientCategory.Code, API.Core.ObjectTypes.DORBEFEN_OIGC, false);
                }

                if (itemEvent.ItemUID == "mtxClass" && itemEvent.Row >= 1)
                {
                    IngredientMasterDataFormHelper.SaveCertificates(itemEvent.CurrentForm);
                    IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                }

                // Item "1" is the form's add/update button. Because this is a Before event, the
                // certificates are saved before the form's own save goes ahead, and only in Add or
                // Update mode.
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
                // The allergen line holds U_AlgCode, so the allergen is first looked up by that
                // code and its Code is used to open its form. Unlike the classification link
                // below, the default link action is not cancelled here.
                if (itemEvent.ItemUID == "mtxAlg" && itemEvent.ColUID == "colAlgCode")
                {
                    Form form = itemEvent.CurrentForm;
                    IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIGD);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    doc.Allergens.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(doc.Allergens.U_AlgCode))
                    {
                        var alg = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIDA) as IAllergen;
                        alg.GetByAlgCode(doc.Allergens.U_AlgCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTALG", alg.Code, API.Core.ObjectTypes.DORBEFEN_OIDA, false);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "mtxClass")
                {
                    Form form = itemEvent.CurrentForm;
                    IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIGD);
                    (doc as API.Core.UIUDOBean).LoadFromForm(form);
                    doc.Classifications.SetCurrentLine(itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                    {
                        // Finds the Code of the @DORBEFEN_OICS record whose U_Code matches the
                        // line's class code. The default link action is cancelled only when a form
                        // was actually opened.
                        var classCode = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataCode("", "@DORBEFEN_OICS", "U_Code", doc.Classifications.U_ClassCode);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_IDTCSS", classCode, API.Core.ObjectTypes.DORBEFEN_OICS, false);
                        SetBubbleEvent(false);
                    }
                    return;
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
                    // Works as a countdown: a value of "2" cancels the next two matrix loads,
                    // stepping 2 to 1 to 0, after which loads go through. A missing data source or
                    // a non-numeric value such as an empty string throws here, the inner catch
                    // swallows it, and the load goes ahead.
                    var ticks = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (ticks > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (ticks - 1).ToString();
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
                Form form = itemEvent.CurrentForm;
                // The read-then-write round trip recalculates the form from the document. It runs
                // only when one of the controls listed in the constructor actually changed.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
                    try
                    {
                        // Freezing stops repainting while the whole form is rewritten. The finally
                        // block unfreezes it even when the refresh fails, and a refresh error is
                        // shown and registered rather than thrown.
                        form.Freeze(true);

                        (doc as API.Core.UIUDOBean).LoadFromForm(form);
                        (doc as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                        Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Runs on every validation, whichever item raised it and whether or not anything
                // changed.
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
                // Clearing after each data load keeps certificates from a previously shown record
                // out of the newly loaded one.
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
                var cflEvent = itemEvent.CFL_Event;
                // SelectedObjects is null when nothing was chosen, and then every branch is
                // skipped.
                if (cflEvent.SelectedObjects != null)
                {
                    if (cflEvent.ChooseFromListUID == "CFL_IgdCategory")
                    {
                        // Only the first selected row is used. The code is written straight into
                        // the @DORBEFEN_OIMD header data source at offset 0, with no document
                        // round trip.
                        string igdCode = (cflEvent.SelectedObjects.GetValue("U_Code", 0).ToString());
                        if (!string.IsNullOrEmpty(igdCode))
                        {
                            var form = itemEvent.CurrentForm;
                            form.DataSources.DBDataSources.Item("@DORBEFEN_OIMD").SetValue("U_Category", 0, igdCode);
                            // Add mode is kept as it is so that a new record is still added. Any
                            // other mode is switched to update so the change is saved.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_SPEC_BP_CODE")
                    {
                        string bpCode = (cflEvent.SelectedObjects.GetValue("CardCode", 0).ToString());
                        if (!string.IsNullOrEmpty(bpCode))
                        {
                            var form = itemEvent.CurrentForm;
                            IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
                            (doc as API.Core.UIUDOBean).LoadFromForm(form);
                            // cflEvent.Row is the 1-based matrix row, and subtracting one selects
                            // the matching specification line.
                            doc.Specifications.SetCurrentLine(cflEvent.Row - 1);
                            doc.Specifications.U_BPCode = bpCode;
                            (doc as API.Core.UIUDOBean).LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_AlgCode")
                    {
                        Form form = itemEvent.CurrentForm;
                        IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
                        (doc as API.Core.UIUDOBean).LoadFromForm(form);
                        // Each selected allergen code in turn is set on the current allergen line,
                        // and Add is called once after each one. The result is written back to the
                        // form in a single LoadToForm.
                        doc.Allergens.SetCurrentLine(cflEvent.Row - 1);
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string algCode = (cflEvent.SelectedObjects.GetValue("U_Code", i).ToString());
                            doc.Allergens.U_AlgCode = algCode;
                            doc.Allergens.Add();
                        }
                        (doc as API.Core.UIUDOBean).LoadToForm(form);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_ClassCode")
                    {
                        var count = cflEvent.SelectedObjects.Rows.Count;

                        Form form = itemEvent.CurrentForm;
                        IIngredientMasterData doc = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OIGD) as IIngredientMasterData;
                        (doc as API.Core.UIUDOBean).LoadFromForm(form);
                        for (int i = 0; i < count; i++)
                        {
                            // The first selection goes into the clicked line, and later selections
                            // go to the last line.
                            if (i == 0)
                                doc.Classifications.SetCurrentLine(cflEvent.Row - 1);
                            else doc.Classifications.SetCurrentLine(doc.Classifications.Count - 1);

                            string clsCode = cflEvent.SelectedObjects.GetValue("U_Code", i);
                            // The count covers every classification line, so a code already
                            // present anywhere is reported on the status bar and skipped.
                            var sth = doc.Classifications.Count(cls => cls.U_ClassCode == clsCode);
                            if (sth > 0)
                            {
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_IgdMstData_Class_Already_Added", clsCode);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(doc.Classifications.U_ClassCode))
                                    doc.Classifications.Add();
                                doc.Classifications.U_ClassCode = clsCode;
                            }
                        }
                        (doc as API.Core.UIUDOBean).LoadToForm(form);
                        // Certificates are reloaded for the clicked line after the classifications
                        // have been written back to the form.
                        IngredientMasterDataFormHelper.LoadCertificatesForSelectedLines(itemEvent.CurrentForm, itemEvent.Row - 1);
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }

                    if (cflEvent.ChooseFromListUID == "CFL_CERT_BP_CODE")
                    {
                        // Only the first selected partner is used. Its CardName is read from OCRD
                        // by CardCode and stored with the code in the "dtCerts" data table, at the
                        // event's row index as given.
                        string bpCode = (cflEvent.SelectedObjects.GetValue("CardCode", 0).ToString());
                        if(!string.IsNullOrEmpty(bpCode))
                        {
                            var bpName = CylaLia.Core.DI.Tools.MasterDataHelper.GetMasterDataSingleValue("", "OCRD", "CardName","CardCode", bpCode);
                            var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("dtCerts");
                            dataTable.SetValue("U_BPCode", itemEvent.Row, bpCode);
                            dataTable.SetValue("colBpName", itemEvent.Row, bpName);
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
            // Only events from the ingredient master data form type are handled by this class.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_IgdMasterData";
            return result;
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grdCerts" && itemEvent.ColUID == "U_Attachment")
                {
                    string attachmentPath = CylaLia.Core.Connection.ConnectionHolder.Company.AttachMentPath;
                    // Without a company attachment folder there is nowhere to copy the file, so an
                    // error is shown and no dialog opens.
                    if (string.IsNullOrEmpty(attachmentPath))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_AttachmentFolderEmpty");
                        return;
                    }

                    string filePath = CylaLia.Core.UI.FileDialogs.FileDialog.ShowFileDialog();
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // The copy keeps only the file name and overwrites any file of the same
                        // name in the attachment folder, so "cert.pdf" from any folder ends up as
                        // attachment folder plus "cert.pdf". An empty dialog result skips the
                        // copy, and copy failures propagate through the rethrow.
                        string newFilePath = Path.Combine(attachmentPath, Path.GetFileName(filePath));

                        File.Copy(filePath, newFilePath, true);
                        IngredientMasterDataFormHelper.SetCertificateAttachmentPath(itemEvent.CurrentForm, itemEvent.Row, newFilePath);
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
