/*
 * Handles the SAP Business One data events (add, update, delete and load) of the
 * "DORBEFEN_PickOrder" form. Each before-event handler builds a fresh pick order document through
 * the factory, fills it from the form and asks it to validate; a failure cancels the event through
 * SetBubbleEvent(false). Serial or batch quantity mismatches cancel the event too, whether thrown
 * directly or wrapped as an inner exception, and open a selector on the first line managed by
 * serial ("S") or batch ("B"). The after-event handlers reuse the tempUdo built by the matching
 * before-event, so that before-event must have run first on this instance.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    partial class PickOrderDataEventHandler : ApplicationDataEvent
    {

        public PickOrderDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new pick order before SAP writes it, and cancels the add when the document
        /// rejects the form data.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {

                    // Freezing suspends form redraw while the document reads and writes the form;
                    // the finally block unfreezes it even when validation throws.
                    form.Freeze(true);
                    // A new document is built for every add, so nothing left from an earlier event
                    // leaks into this one. The "as" cast gives null if the factory returns some
                    // other type.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.PickOrder) as IPickOrder;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    // A false result cancels the add and shows the document's error description.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
                {// Enter serial managed items
                    // The add is cancelled first. The selector then opens at the first
                    // serial-managed line so the user can enter the missing serial numbers.
                    this.SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
                { // Enter batch numbers
                    // Same as the serial case, but the selector opens at the first batch-managed
                    // line.
                    this.SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));

                }
                catch (Exception ex)
                {
                    // Any other failure also cancels the add. A mismatch wrapped inside another
                    // exception still opens the matching selector, so the user gets the same
                    // prompt either way.
                    this.SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        }
                        if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                        }
                    }
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// Tells the document built in OnFormDataAddBefore whether SAP actually added the record,
        /// using ActionSuccess.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// Mirrors the add-before flow for updates. Here success sets the bubble flag to true
        /// explicitly, and a plain validation failure cancels without a message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    tempUdo = (dynamic)UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.PickOrder);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        this.SetBubbleEvent(false);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
                {// Enter serial managed items
                    this.SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                  
                }
                catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException ex)
                { // Enter batch numbers
                    this.SetBubbleEvent(false, ex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo,
                        PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));

                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        }
                        if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        {
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                        }
                    }
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// After the update, the document is told the outcome and then writes its state back to the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet. The
                        // catch creates it as a short number of length 5 and then sets the value,
                        // so later updates reach the existing source directly.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                         form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// Takes the form from the application's active form rather than from businessObjectInfo.
        /// The document is created outside the try, so a factory failure leaves this handler
        /// uncaught, before the form is frozen.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                tempUdo = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                        this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any failure while checking deletion cancels the delete and shows the
                    // exception message.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally { form.Freeze(false); }
            }
        }

        /// <summary>
        /// Nothing happens before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Once a record is loaded, the document reads it from the form and then adjusts the form
        /// through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            {
                Form form = businessObjectInfo.CurrentForm;
                tempUdo = (dynamic)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Pick quantities are set read-only on a freshly loaded order.
                    PickOrderHelper.SetPickQtyEditable(form, false);
                }
                catch (Exception ex)
                {
                    // Errors here are only displayed and do not cancel the event, because the data
                    // has already been loaded.
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
                finally { form.Freeze(false); }
            }

        }

        /// <summary>
        /// Restricts this handler to forms of type "DORBEFEN_PickOrder". Events from every other form
        /// are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses ordinary string equality, so the form type must match exactly, including case.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";

        }
    }
}
