/*
 * Handles data events for the ingredient master data form. Before add, update and delete, and
 * after load, it gets an ingredient master data object from the factory, fills it from the form,
 * and lets it validate the data or refill the form. A failed check or an exception shows a status
 * bar error, registers the exception, and cancels the event with SetBubbleEvent(false). The update
 * pair shares state through fields, so the after-update handler relies on the before-update
 * handler having run first for the same form. A "Load" user data source is set to "0" before a
 * load and to "4" after an update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Utils;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent(UI.UID.Forms.IngredientMasterData)]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a new record is saved. LoadToFormBeforeAdd returns false to reject the
        /// record, and its ErrorDescription is then shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, Utils.Classes.Data.ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Returning false through the bubble flag stops the add from going ahead.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally means the form is released whether the check passes, fails
                // or throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Written by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter. A second
        /// update-before call overwrites both fields, so they hold the state of one update at a
        /// time.
        /// </summary>
        SAPbouiCOM.Form tempForm;
        IIngredientMasterData tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                 tempForm = businessObjectInfo.CurrentForm;
                // There is no finally here. On success the form stays frozen until
                // OnFormDataUpdateAfter unfreezes it, and only the failure paths unfreeze it in
                // this method.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, Utils.Classes.Data.ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // The update is cancelled at this point, so the form is released here rather
                    // than in the after handler.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when "Load" does not exist yet. The catch then adds it as a short
                // number of size 5 and sets it.
                try
                {
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch 
                {
                   tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                   tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);


            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs before deleting. CanDelete on the object built from the form decides whether the
        /// delete may proceed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, Utils.Classes.Data.ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, Utils.Classes.Data.ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // After filling the form, OK mode shows the loaded record as unchanged. View mode
                // is left alone so that a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Even with this early return, the finally block still unfreezes the form.
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to events whose FormTypeEx matches the ingredient master data
            // form.
            return businessObjectInfo.FormTypeEx == UID.Forms.IngredientMasterData;
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                // Resets "Load" to "0" before each load. It uses the same pattern as the update
                // handler, creating the data source when the lookup throws.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
                
            }
        }
    }
}
