/*
 * Handles SAP Business One data events for forms whose FormTypeEx is "DORBEFEN_ItmIgdData",
 * checking each add, update and delete through an IItemIngredientData UDO built by UdoFactoryClass
 * and filled from the form. A false check result or any exception shows a status-bar error and
 * cancels the action with SetBubbleEvent(false). Updates span two events that share the tempForm
 * and tempUdo fields: OnFormDataUpdateBefore stores them and leaves the form frozen, and
 * OnFormDataUpdateAfter writes the UDO back and unfreezes, so the after handler depends on the
 * before handler having run first. A "Load" user data source is set to "0" before a record loads
 * and to "6" after an update, and the ItmNme and ItmUom user data sources are emptied after an add
 * or delete.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    internal partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        #region Standard implementation

        public ItemIngredientDataDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a new UDO from the form's current values and lets LoadToFormBeforeAdd decide
        /// whether the add goes ahead; the finally block unfreezes the form on every path,
        /// including a cancelled add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udoIngredientInfo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udoIngredientInfo as UIUDOBean).LoadFromForm(currentForm);
                if (!(udoIngredientInfo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoIngredientInfo.ErrorDescription);
                    // Cancels the add so the record is not written; the reason comes from the
                    // UDO's ErrorDescription.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // The exception is reported on the status bar and also registered with the shared
                // handler before the add is cancelled.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// There is no finally block: on success the form stays frozen and the form and UDO remain
        /// in tempForm and tempUdo for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // Only the failure paths unfreeze here; when the check passes, the freeze is
                    // left for OnFormDataUpdateAfter to release.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Works only on the form and UDO stored by OnFormDataUpdateBefore, not on
        /// businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" source (short number, size 5); if this throws, for example
                // because OnFormDataLoadBefore already added it, the empty catch ignores the
                // error.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch
            {
            }

            // Writes the stored UDO's values back into the form and then releases the freeze left
            // by the before handler; the catch unfreezes as well, so an error does not leave the
            // form frozen.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // Marks the end of the update reload with "6"; any failure to set it is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Before a delete, the UDO filled from the form answers CanDelete; false or an exception
        /// cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udoIngredientInfo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udoIngredientInfo as UIUDOBean).LoadFromForm(currentForm);
                if (!udoIngredientInfo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoIngredientInfo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, its values go through the UDO (LoadFromForm, then LoadToForm) and
        /// the certificates are cleared through the form helper.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udoIngredientInfo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemIngredientData) as IItemIngredientData;
                (udoIngredientInfo as UIUDOBean).LoadFromForm(currentForm);
                (udoIngredientInfo as UIUDOBean).LoadToForm(currentForm);
                ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // Any mode other than view mode is switched to OK mode; view mode is left
                // unchanged.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx exactly equals the form type are handled; all others return
        /// false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        /// <summary>
        /// Looks the form up through the application by FormUID instead of using CurrentForm.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // Resets "Load" to "0"; when Item throws, for example because the source does not
                // exist yet, the catch creates it and sets it. An error inside the catch is not
                // handled here.
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base behaviour runs first, then the item name and unit fields are emptied.
            base.OnFormDataAddAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            ClearUserDataSources(businessObjectInfo);
        }

        #endregion
        /// <summary>
        /// Empties the ItmNme and ItmUom user data sources inside a freeze. Any error, including a
        /// missing source, is swallowed, and the finally block always unfreezes.
        /// </summary>
        static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
	        var f = businessObjectInfo.CurrentForm;
            try
            {
                f.Freeze(true);
                try
                {
                        var dataSources = f.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var us1 = userDataSources.Item("ItmNme");
                        var us2 = userDataSources.Item("ItmUom");
                        us1.ValueEx = string.Empty;
                        us2.ValueEx = string.Empty;
                        // COM references are released in reverse order of retrieval, each item
                        // before the collections it came from.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(us2);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(us1);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(userDataSources);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(dataSources);
                }
                catch
                {
                }
            }
            catch
            {
            }
            finally
            {
	            f.Freeze(false);
            }
        }
    }
}
