/*
 * Checks and syncs resource costing records on SAP Business One form data events, for the one form
 * type that HandleEvent accepts. Before add, update and delete, each handler creates a new
 * resource costing document from the factory and fills it from the form. That document then
 * approves or rejects the action, and the event is cancelled with a status bar error on refusal or
 * on any exception. The update pair shares tempForm and tempUdo: OnFormDataUpdateBefore freezes
 * the form and fills them, and OnFormDataUpdateAfter reuses them to write back and unfreeze, so
 * the after handler relies on the before handler having run first. A user data source named "Load"
 * is set to "0" before each load and to "1" after an update writes back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>
    /// Overrides the before and after hooks of ApplicationDataEvent for add, update, delete and
    /// load.
    /// </summary>
    [EnableEvent("DORBEFEN_RscCost")]
    [Log]
    internal class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler() : base()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Read outside the try so the finally block unfreezes the same form whatever happens
            // inside.
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redrawing while the document reads and rewrites form fields, and
                // the finally block releases it.
                currentForm.Freeze(true);
                // Created with an empty key and filled from the form, so validation sees the
                // values the user is about to add.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttResourceCosting) as IResourceCosting;
                ((udo as UIUDOBean)).LoadFromForm(currentForm);
                // LoadToFormBeforeAdd returns false when the document rejects the data; its
                // ErrorDescription then supplies the message and the add is cancelled.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception is reported and registered, and it also cancels the add, so a
                // failure during validation stops the add instead of letting it go ahead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful add the "ORCTRscNm" field is cleared; if that data source is
                // missing, the exception is ignored and the add still stands.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception)
            {

            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reuses this form
                // and document.
                tempForm = businessObjectInfo.CurrentForm;
                // When this method returns normally, the form stays frozen until
                // OnFormDataUpdateAfter unfreezes it.
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttResourceCosting) as IResourceCosting;
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm);
                // Cost category "000" with editing enabled asks for confirmation. Other
                // categories, or "000" with editing disabled, skip the prompt.
                if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                {
                    // MessageBox returns the 1-based index of the clicked button. A result of 2
                    // means Cancel was chosen, so the form is unfrozen and the update is
                    // cancelled.
                    if (CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")) == 2)
                    {
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }
                }

                // When the document rejects the update, the form is unfrozen here because the
                // update is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // Null-conditional because tempForm is a field that may not have been set when the
                // exception occurred.
                tempForm?.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" data source with length 1 when it does not exist yet; if it
                // already exists, the exception from Add is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);

            }
            catch (Exception) { }

            // Writes the checked document back to the form and releases the freeze set in
            // OnFormDataUpdateBefore; on failure the freeze is still released before the error is
            // reported.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Set to "1" after write-back, in contrast to the "0" written before each load.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttResourceCosting) as IResourceCosting;
                ((udo as UIUDOBean)).LoadFromForm(currentForm);
                // CanDelete decides whether deletion may proceed; a refusal shows the document's
                // ErrorDescription and cancels the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // "ORCTRscNm" is cleared only when deletion is allowed, and a missing data
                        // source is ignored.
                        currentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception)
                    {

                    }
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }

        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var currentForm = businessObjectInfo.CurrentForm;
            // Sets "Load" to "0". If Item throws because the source does not exist yet, the catch
            // creates it with length 5 and then sets the value.
            try
            { currentForm.DataSources.UserDataSources.Item("Load").Value = "0"; }
            catch
            {
                currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // Round-trips the form through the document: LoadFromForm reads the values and
                // LoadToForm writes the document's view back, before editability is decided.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttResourceCosting) as IResourceCosting;
                ((udo as UIUDOBean)).LoadFromForm(currentForm);
                (udo as UIUDOBean).LoadToForm(currentForm);
                // In view mode, matrix editability and the form mode are left unchanged.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    var costsMatrixItem = currentForm.Items.Item("RctCstMtx");
                    // Cost category "000" locks the costs matrix unless editing is enabled; every
                    // other category unlocks it. The item attribute and SetCostsMatrix are always
                    // set to the same flag.
                    if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        costsMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(currentForm, false);
                    }
                    else
                    {
                        costsMatrixItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(currentForm, true);
                    }
                    // Setting OK mode after the changes above marks the loaded record as having no
                    // pending edits.
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// This handler only acts on events from forms of type "DORBEFEN_RscCost".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool retValue = false;
            retValue = businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
            return retValue;
        }
    }
}
