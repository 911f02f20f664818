/*
 * Handles SAP Business One data events for the DORBEFEN_PickOrder form by passing each add,
 * update, delete and load through a pick order document object. The add, update and delete
 * before-handlers each get a new pick order from the factory, store it in the shared tempUdo field
 * and read the form into it. When a check fails or throws, they pass false to SetBubbleEvent to
 * stop the action. The add and update after-handlers reuse that same tempUdo, so they depend on
 * the matching before-handler having run first. Every handler that touches the form freezes it
 * while working and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using System.Runtime.CompilerServices;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using DataTable = CylaLia.ProcessForce.UI.Helpers.DataTable;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// Keep this form type string identical to the one compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Builds the pick order from the form before SAP adds it. If LoadToFormBeforeAdd returns
        /// false or anything throws, the add is vetoed through SetBubbleEvent(false, message).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while the document writes back to the form; the
                    // finally block always undoes it, even after a veto or exception.
                    form.Freeze(true);
                    // Assigning the field here is what lets OnFormDataAddAfter reach the same
                    // document object later.
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.coPickOrder) as CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    // For a serial count mismatch the selector opens on the first line whose items
                    // are managed by "S", so the user can correct it before retrying the add.
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                catch(Exception ex)
                {
                    // Mismatch exceptions can also arrive wrapped in another exception. The inner
                    // exception is checked so the matching selector still opens in that case.
                    // Because an exception has only one type, at most one of the two branches
                    // runs.
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if(ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        }
                        if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                // A bare throw rethrows with the original stack trace; errors that reach here are
                // only those outside the inner catches, such as reading CurrentForm.
                throw;
            }
        }
        /// <summary>
        /// Passes SAP's ActionSuccess flag to the document created in OnFormDataAddBefore. If that
        /// handler never ran, tempUdo is null, the as cast yields null and the call throws
        /// NullReferenceException, which is rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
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
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Uses the same flow as the add handler, with two differences. A false result from
        /// LoadToFormBeforeUpdate vetoes without a message, and success explicitly sets the bubble
        /// value to true.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.coPickOrder) as CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false);
                        // Returning inside the try still runs the finally block, so the form is
                        // unfrozen.
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        }
                        if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Reports the update outcome to the document from OnFormDataUpdateBefore, then writes the
        /// document back into the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(form);
                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then creates it as a short number of size 5 and sets it, so the value ends
                    // up "1" either way.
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
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Uses the application's active form rather than businessObjectInfo.CurrentForm. The
        /// factory call sits outside the inner try, so a failure there propagates instead of
        /// vetoing the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.coPickOrder) as IPickOrder;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while reading the form or checking deletion blocks the delete
                    // and shows its message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// No work is done before a load; the empty try only rethrows.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Errors here are only displayed through ExceptionHandler, not vetoed, because the record
        /// has already been loaded.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.coPickOrder) as CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Runs only when both load steps succeed, since an exception skips straight to
                    // the catch.
                    PickOrderHelper.SetPickQtyEditable(form, false);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool handleEvent = false;
            try
            {
                // Only events from forms of type DORBEFEN_PickOrder reach the handlers above. This
                // must match the name in the EnableEvent attribute.
                handleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
            }
            catch (Exception)
            {
                throw;
            }

            // Stays false unless the form type matches; an exception from reading FormTypeEx is
            // rethrown instead of returning false.
            return handleEvent;
        }
    }
}
