/*
 * Validates and refreshes the item-ingredient form around SAP Business One data events for forms
 * of type DORBEFEN_ItmIgdData. Each before-event builds an item-ingredient UDO through
 * UdoFactoryClass and fills it from the form with LoadFromForm. It then runs an add, update or
 * delete check, and cancels the event with a status-bar error when the check fails or throws.
 * Update is split across two handlers: OnFormDataUpdateBefore stores the form and UDO in tempForm
 * and tempUdo, and OnFormDataUpdateAfter reuses them to write the UDO back. A user data source
 * "Load" is reset to 0 before a load and set to 6 after an update.
 */
using System;
using System.Runtime.InteropServices;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;
    using PBusinessObjectInfo = Core.UI.Events.PBusinessObjectInfo;

    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form stays frozen while the UDO is read and checked, and finally unfreezes it on
        /// every path, including the early return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            API.Documents.Ingredients.IItemIngredientData tempUdo;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the add must not go ahead; the UDO's
                // ErrorDescription is then shown and the bubble flag is set to false to stop the
                // add.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // An exception is shown to the user and also registered with the shared handler,
                // then the add is stopped as for a failed check.
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike the add handler, this keeps the form and UDO in tempForm and tempUdo for
        /// OnFormDataUpdateAfter and has no finally block, so on success the form is left frozen
        /// until the after-handler unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // The failed-check and exception paths unfreeze the form themselves, since
                    // this method has no finally block.
                    tempForm.Freeze(false);
                    return;
                }
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Reads the tempForm and tempUdo stored by OnFormDataUpdateBefore, so it relies on that
        /// handler having run for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure a "Load" source exists for the final assignment; an error from Add,
                // such as when the source is already there, is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception) { }

            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Both the success path and the error path unfreeze the form that
                // OnFormDataUpdateBefore froze.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Any failure while setting the value is swallowed, so this step never throws out
                // of the handler.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            API.Documents.Ingredients.IItemIngredientData tempUdo;
            try
            {
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // CanDelete decides; a false result shows the UDO's ErrorDescription and stops the
                // delete, and an exception is handled the same way in the catch below.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the UDO from the freshly loaded form and writes it back with LoadToForm, then
        /// clears the certificates shown on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                API.Documents.Ingredients.IItemIngredientData tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oItemIngredientData) as API.Documents.Ingredients.IItemIngredientData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                Forms.Custom.Ingredients.ItemIngredientData.ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // After the form has been written to, its mode is set to OK unless it is in view
                // mode, which stays as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // The return still runs the finally block, so the form is unfrozen on errors too.
                return;
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly DORBEFEN_ItmIgdData are handled; the
            // comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application object instead of
            // businessObjectInfo.CurrentForm.
            var appForm = Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

            try
            {
                // Resets "Load" to 0; if Item throws because the source is absent, the catch
                // creates it with length 5 and then sets it.
                appForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                appForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                appForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, the base handler runs first and then the item name and unit sources
            // are emptied.
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The delete-after path clears the same two sources as the add-after path.
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        /// <summary>
        /// Empties the ItmNme and ItmUom user data sources and releases each COM object fetched, in
        /// reverse order of fetching. Any exception, such as a missing source, is ignored; the
        /// releases are then skipped, but finally still unfreezes the form.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var dataSources = form.DataSources;
                var userDS = dataSources.UserDataSources;
                var uItmNme = userDS.Item("ItmNme");
                var uItmUom = userDS.Item("ItmUom");
                uItmNme.ValueEx = string.Empty;
                uItmUom.ValueEx = string.Empty;
                Marshal.ReleaseComObject(uItmUom);
                Marshal.ReleaseComObject(uItmNme);
                Marshal.ReleaseComObject(userDS);
                Marshal.ReleaseComObject(dataSources);
            }
            catch
            {
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
