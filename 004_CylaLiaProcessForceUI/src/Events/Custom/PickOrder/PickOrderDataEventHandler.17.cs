/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_PickOrder" form by
 * building a pick order document object, storing it in the shared tempUdo field and filling it
 * from the form. Before-add and before-update let that object check and adjust the form, and
 * cancel the event through SetBubbleEvent(false, ...) when the check fails. A serial or batch
 * quantity mismatch also opens a selector at the first line managed by "S" or "B". The after-add
 * and after-update handlers reuse the tempUdo left by the matching before handler, so they depend
 * on that call order.
 */
#region

using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// Rebuilds the pick order from the current form before the add is committed, so the add
        /// can be vetoed.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The object is kept in the tempUdo field because OnFormDataAddAfter calls
                // AfterAdd on the same instance.
                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_PickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add and shows the ErrorDescription of the udo field.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException serialException)
            {
                // Cancels the add with the exception text, then opens the selector on the first
                // line whose management flag is "S".
                SetBubbleEvent(false, serialException.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException batchException)
            {
                SetBubbleEvent(false, batchException.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                // Any other failure also cancels the add. A mismatch that arrives wrapped as the
                // inner exception still opens the matching selector, so the user gets the same
                // correction screen either way.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));

                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                // Unfreezing in finally lets the form redraw even when validation threw.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Has no catch, so an exception from AfterAdd propagates, and the finally block only
        /// unfreezes the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Creates a fresh instance for each update, so state left from an earlier add or
                // load is not reused.
                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_PickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // Unlike the add path, success explicitly sets the bubble flag to true, and
                // failure cancels without a message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
            }
            catch (SerialNumberQuantityMissMatchException serialException)
            {
                SetBubbleEvent(false, serialException.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException batchException)
            {
                SetBubbleEvent(false, batchException.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));

                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Reports the update outcome to the instance from OnFormDataUpdateBefore, then
                // writes its state back to the form.
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
               
                // Sets the user data source "Load" to "1" when it exists. If Item throws, the
                // catch creates it as a short number of size 5 and sets it, so later calls go
                // straight through the try.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }            
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form from the application's active form rather than from
            // businessObjectInfo.
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try, so a factory failure here is not turned into a cancelled
            // delete.
            tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // Vetoes the delete with the ErrorDescription when CanDelete on the udo field
                // returns false.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loading needs no preparation, so this handler does nothing.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record is loaded, rebuilds the object from the form and lets it update the form.
        /// It then makes the pick quantity read-only.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);                
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception ex)
            {
                // An error is only displayed, because the load has already happened and there is
                // nothing to cancel.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Limits these handlers to forms whose FormTypeEx is exactly the type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
