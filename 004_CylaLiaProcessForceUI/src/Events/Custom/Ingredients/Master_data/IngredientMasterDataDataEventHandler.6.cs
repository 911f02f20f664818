/*
 * Handles SAP Business One form data events for the "DORBEFEN_IgdMasterData" form. Each handler
 * builds an ingredient master data UDO through the factory and fills it from the form with
 * LoadFromForm. Before add, update and delete, the UDO runs a check, and a failure cancels the
 * event through SetBubbleEvent(false) with a status bar message. An update spans two events: the
 * before handler stores the form and UDO in the tempForm and tempUdo fields, and the after handler
 * reuses them, so it depends on the before handler having run first. A "Load" user data source is
 * set to "0" before a load and to "4" after an update, and is created if it is missing.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds the UDO from the form's current values and lets LoadToFormBeforeAdd decide
        /// whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IIngredientMasterData itemMasterData;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form whether the check passes, fails or throws.
                form.Freeze(true);

                itemMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (itemMasterData as UIUDOBean).LoadFromForm(form);

                if (!(itemMasterData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", itemMasterData.ErrorDescription);
                    // Cancels the add, so the record is not written.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and it is registered with the exception
                // handler as well as shown to the user.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Keeps the form and UDO in fields rather than locals because OnFormDataUpdateAfter
        /// reloads the same UDO into the same form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // When the check passes, the form stays frozen here and is released only in
                // OnFormDataUpdateAfter.
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // Unfreezes here on failure because the update is cancelled and the after
                    // handler will not release the freeze.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // The exception path also cancels the update and releases the freeze for the same
                // reason.
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Marks the form with "Load" = "4", then writes the UDO captured before the update back
        /// into the form and ends the freeze begun before the update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when "Load" does not exist yet, and the catch then adds it as a
                // short number of size 5 before setting the value.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // On success the freeze is released here. The catch below releases it before
                // reporting an error, so the form does not stay frozen either way.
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
        /// A delete goes ahead only if CanDelete on the UDO, which is built from the form, returns
        /// true. Otherwise the delete is cancelled and ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IIngredientMasterData itemMasterData;
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                itemMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (itemMasterData as UIUDOBean).LoadFromForm(form);

                if (!itemMasterData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", itemMasterData.ErrorDescription);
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

        /// <summary>
        /// After a record loads, the UDO is read from the form and written back with LoadToForm,
        /// all while the form is frozen. Errors are reported, but nothing is cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IIngredientMasterData itemMasterData = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
                (itemMasterData as UIUDOBean).LoadFromForm(form);
                (itemMasterData as UIUDOBean).LoadToForm(form);
                // View mode is kept. Any other mode is reset to OK mode after the reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the "DORBEFEN_IgdMasterData" form type are handled, matching the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        /// <summary>
        /// Resets "Load" to "0" before each load, adding the data source on first use in the same
        /// way as the update handler.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
    }
}
