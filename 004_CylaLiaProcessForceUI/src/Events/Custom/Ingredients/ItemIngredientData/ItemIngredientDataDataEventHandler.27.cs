/*
 * Handles data events for forms of type "DORBEFEN_ItmIgdData", checking and reloading an item
 * ingredient document object around add, update, delete and load. Before add, update or delete, it
 * fills a document object from the form and runs that object's check; if the check fails, it shows
 * a status-bar error and cancels the event with SetBubbleEvent(false). OnFormDataUpdateBefore
 * stores the form and the object in tempForm and tempUdo, and OnFormDataUpdateAfter writes that
 * stored object back, so the after handler depends on the before handler having run first. A
 * "Load" user data source is reset to "0" before a load and set to "6" after an update, and
 * "ItmNme" and "ItmUom" are emptied after an add or delete.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Numbering;
using CylaLia.ProcessForce.UI.Wizards.GUI.ProductionOrder.Processing.Data;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.ItemIngredientData
{
    [EnableEvent("DORBEFEN_ItmIgdData")]
    partial class ItemIngredientDataDataEventHandler : ApplicationDataEvent
    {
        public ItemIngredientDataDataEventHandler()
        {
        }

        #region Form Events

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The factory result is cast with "as". If the factory returns another type,
                // udoObject is null, the next call throws, and the catch below handles it.
                API.Documents.Ingredients.IItemIngredientData udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_oItmIgdData) as API.Documents.Ingredients.IItemIngredientData;
                (udoObject as UIUDOBean).LoadFromForm(form);
                // LoadFromForm copies the form's values into the object. LoadToFormBeforeAdd
                // returns false when the object rejects the add, and the reason is then read from
                // ErrorDescription.
                if (!(udoObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoObject.ErrorDescription);
                    // Cancelling the bubble stops the add, and return still passes through
                    // finally, which unfreezes the form.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so an error during the check never lets the
                // record through.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                // Every exit path unfreezes the form here, including the early return above.
                form.Freeze(false);
            }
        }
        /// <summary>
        /// There is no finally here. When the check passes, the form stays frozen until
        /// OnFormDataUpdateAfter unfreezes it after reloading.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the object loaded from it are kept in fields so that
                // OnFormDataUpdateAfter works on the same instances.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_oItmIgdData) as API.Documents.Ingredients.IItemIngredientData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    // A failed check unfreezes the form at once, because this handler has no
                    // finally block.
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any error from Add, such as "Load" already existing, is ignored, so this
                    // step only makes sure the source exists.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch
                { }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    // The unfreeze is repeated in the catch because this method has no finally
                    // block.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // After a reload error, the method returns early and "Load" is not set to "6".
                    return;
                }
                try
                {
                    // A successful reload leaves "Load" at "6", and OnFormDataLoadBefore resets it
                    // to "0".
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "6";
                }
                catch (Exception)
                { }
            }
            catch (System.Exception ex)
            {
                // "throw;" rethrows the same exception with its stack trace unchanged.
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.Ingredients.IItemIngredientData udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_oItmIgdData) as API.Documents.Ingredients.IItemIngredientData;
                (udoObject as UIUDOBean).LoadFromForm(form);
                // CanDelete decides from the values read out of the form. A false result cancels
                // the delete and shows ErrorDescription.
                if (!udoObject.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoObject.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The object is filled from the form and written straight back, and then the
                // certificates are cleared through the form helper.
                API.Documents.Ingredients.IItemIngredientData udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_oItmIgdData) as API.Documents.Ingredients.IItemIngredientData;
                (udoObject as UIUDOBean).LoadFromForm(form);
                (udoObject as UIUDOBean).LoadToForm(form);
                Forms.Custom.Ingredients.ItemIngredientData.ItemIngredientDataFormHelper.ClearCertificates(businessObjectInfo.CurrentForm);
                // After the reload, a form not in view mode is set to OK mode so it shows as
                // unchanged, while a view-mode form keeps its mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and registered, but no event is cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly equals "DORBEFEN_ItmIgdData" reach the
            // handlers; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItmIgdData";
        }

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                // The form is looked up by FormUID through the application's form collection
                // rather than taken from CurrentForm.
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // Item throws when "Load" is absent, and the catch then adds it as a short
                    // number of length 5. Either way, "Load" holds "0" before the data loads.
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The base handler runs first, then the two item fields are emptied.
                base.OnFormDataAddAfter(ref businessObjectInfo);

                ClearUserDataSources(businessObjectInfo);
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }


        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                base.OnFormDataDeleteAfter(ref businessObjectInfo);
                ClearUserDataSources(businessObjectInfo);
            }
            catch (System.Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Empties "ItmNme" and "ItmUom" while the form is frozen. Any error, such as a missing
        /// source, is swallowed so the calling event carries on, and finally always unfreezes.
        /// </summary>
        private static void ClearUserDataSources(PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var ds = form.DataSources;
                var uds = ds.UserDataSources;
                var itemSeqDs = uds.Item("ItmNme");
                var itemUomDs = uds.Item("ItmUom");
                itemSeqDs.ValueEx = "";
                itemUomDs.ValueEx = "";
                // The COM wrappers are released in reverse order of retrieval, which frees them
                // now instead of at garbage collection; the form object itself is not released.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemUomDs);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(itemSeqDs);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(uds);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ds);
            }
            catch (Exception ex)
            {

            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
