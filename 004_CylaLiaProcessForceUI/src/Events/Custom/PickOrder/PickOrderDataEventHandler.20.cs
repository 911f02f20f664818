/*
 * Handles data events for the form whose type is DORBEFEN_PickOrder. It checks pick-order
 * documents before they are added, updated or deleted, and passes results back after add, update
 * and load. Each Before handler builds a new pick-order object in tempUdo from the form and
 * cancels the event through SetBubbleEvent(false) when the check fails or throws. Serial or batch
 * quantity mismatches also open a selector on the first affected line. The After add and update
 * handlers reuse the tempUdo left by the matching Before handler, so that handler must run first
 * for the same form. Every handler freezes the form while it works and unfreezes it in a finally
 * block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using UDO =  CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler() : base() { }

        /// <summary>
        /// Validation happens here, before the add is committed. A false result from
        /// LoadToFormBeforeAdd calls SetBubbleEvent(false) with the error description.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new object is created on every attempt, so the check works on the current
                    // form contents and not on an earlier attempt. LoadFromForm with true fills it
                    // before LoadToFormBeforeAdd runs.
                    tempUdo = UDO.CreateDocument(string.Empty, ObjectTypes.PickOrder) as IPickOrder;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false,udo.ErrorDescription);
                }
                catch (SerialNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    // On a serial number and quantity mismatch, the add is cancelled with the
                    // exception message and the selector opens for the first line managed by
                    // serial numbers ("S").
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    // This is the same handling for batch numbers, with the selector opened on the
                    // first line managed by batches ("B").
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false,ex.Message);
                    // Mismatch exceptions wrapped inside another exception get the same selector
                    // handling, but the message shown is the outer exception's message.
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
                    // This runs after both success and failure, so an exception in the steps above
                    // does not leave the form frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Rethrows the exception unchanged with its original stack. Errors arrive here
                // only from outside the inner try, for example from reading CurrentForm or from
                // code in the inner catch and finally blocks.
                throw;
            }
        }


        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // This relies on tempUdo having been set by OnFormDataAddBefore. ActionSuccess
                    // tells the object whether the add actually succeeded.
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    tempUdo = UDO.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // Unlike the add path, success sets the bubble event to true explicitly, and a
                    // false result cancels without a message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false);
                    else
                        SetBubbleEvent(true);
                }
                catch (SerialNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // AfterUpdate is told whether the update succeeded, and then LoadToForm writes
                    // the object's state back into the form.
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(form);

                    // Item throws when the "Load" user data source does not exist yet. In that
                    // case the catch creates it as a short number of size 5 and sets the value
                    // again.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                // The form is taken from the application's active form, not from
                // businessObjectInfo.CurrentForm.
                form = ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created before the inner try, so a failure here is not turned into
                // a cancelled event; the outer catch rethrows it instead.
                tempUdo = UDO.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any error while reading the form or checking it cancels the delete and shows
                    // the error message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler is empty, so loading goes ahead with no checks.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                tempUdo = UDO.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // After every successful load, the pick quantity is made non-editable.
                    PickOrderHelper.SetPickQtyEditable(form, false);
                }
                catch (Exception ex)
                {
                    // Errors after a load are shown through ExceptionHandler and do not touch the
                    // bubble event.
                    ExceptionHandler.DisplayException(ex.Message,ex, false);

                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
               // Only the DORBEFEN_PickOrder form type is handled. The string comparison is exact
               // and case-sensitive.
               return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
