/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_PickOrder". Before add, update,
 * delete and after load, each handler builds a new pick order document object from the form and
 * runs its checks. When a check fails or throws, the handler cancels the event through
 * SetBubbleEvent with a message. The tempUdo field carries that object from a Before handler to
 * the matching After handler, so the After handlers rely on the Before handler having run for the
 * same action. Every handler freezes the form while working and unfreezes it in finally.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when the document's pre-add check fails; on a serial or batch quantity
        /// mismatch it also opens a selector at the first line managed by "S" or "B".
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // The created object must be both IPickOrder and UIUDOBean; otherwise `as` yields
                // null, the next call throws, and the general catch cancels the add.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // On success the method returns without calling SetBubbleEvent, and the finally
                // block still unfreezes the form.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                else
                    return;
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                return;
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Mismatch exceptions that arrive wrapped as an inner exception get the same
                // selector handling, after the event has already been cancelled with the outer
                // message.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reuses the tempUdo set in OnFormDataAddBefore and reports to it whether SAP completed
        /// the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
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

        /// <summary>
        /// Same flow as the add check, except that success calls SetBubbleEvent(true) explicitly
        /// and a failed check cancels without a message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false);
                else
                    SetBubbleEvent(true);
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                return;
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                return;
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                    if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        Helpers.PickOrderHelper.ShowSelector(form, tempUdo, Helpers.PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // After the update result is passed on, the document is written back into the
                // form.
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet; the catch then
                // adds it as a short number of length 5 and sets the same value. Either way the
                // source ends at "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the active form instead of businessObjectInfo.CurrentForm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            // The document is created before the try, so an exception from the factory is not
            // caught here and the form is not frozen at that point.
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!((IUDOBean)udo).CanDelete())
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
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
        /// Empty, so the load is never cancelled here.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, rebuilds tempUdo from the form, lets it update the form, and makes
        /// the pick quantity non-editable.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                Helpers.PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception ex)
            {
                // Errors here are shown to the user instead of being passed to SetBubbleEvent.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx is exactly "DORBEFEN_PickOrder" are handled, the same value
        /// as in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
