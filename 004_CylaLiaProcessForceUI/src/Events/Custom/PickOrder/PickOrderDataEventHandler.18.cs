/*
 * Handles the data events of the pick order form. Before an add, update or delete, it builds a
 * fresh pick order document from the form's contents and lets that document decide whether to
 * cancel the event. The document built in a before-event is kept in tempUdo, so each after-event
 * relies on its matching before-event having run first and works on that same object. Serial and
 * batch quantity mismatches, whether thrown directly or wrapped as an inner exception, also open a
 * selector on the first line managed that way. Form changes happen between Freeze(true) and a
 * Freeze(false) in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Exception = System.Exception;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    /// <summary>
    /// The form type given here matches the one HandleEvent compares against, so both must change
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderDataEventHandler : ApplicationDataEvent
    {

        public PickOrderDataEventHandler()
        {

        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the document reads and writes it.
                    // The finally block below unfreezes it even when loading or validation throws,
                    // so a failure does not leave the form frozen.
                    form.Freeze(true);
                    // A new document is created on each add attempt and filled from the form by
                    // LoadFromForm. LoadToFormBeforeAdd then returns false when the add should not
                    // go ahead.
                    tempUdo =
                        ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as
                            ProcessForce.API.Documents.PickOrder.IPickOrder;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the add through SetBubbleEvent(false, ...), with
                    // udo's error description as the message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException sninex)
                {
                    // A serial number quantity mismatch cancels the add. It then opens the
                    // selector at the first line managed by "S", so the user lands where the
                    // quantities disagree.
                    SetBubbleEvent(false, sninex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException bnex)
                {
                    // Same handling for batch numbers, using "B" as the management code.
                    SetBubbleEvent(false, bnex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    // Any other failure also cancels the add with its own message. When it wraps a
                    // serial or batch mismatch as its inner exception, the matching selector is
                    // still opened, so a wrapped mismatch behaves like a direct one apart from the
                    // message shown.
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            catch (Exception ex)
            {
                // Failures outside the inner try, such as reading CurrentForm, are rethrown
                // unchanged to the caller.
                throw;
            }
        }

        /// <summary>
        /// Passes the add result to the document built in OnFormDataAddBefore, so this depends on
        /// that handler having set tempUdo for the same add. ActionSuccess tells the document
        /// whether the add actually succeeded.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Same validation as before an add, except that a passing check explicitly
                    // sets the bubble flag to true and a failing one gives no message.
                    tempUdo =
                        ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false);
                    else
                        SetBubbleEvent(true);

                   
                }
                catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException sninex)
                {
                    // Mismatch exceptions are handled as before an add: the update is cancelled
                    // and the selector opens on the first "S" or "B" managed line.
                    SetBubbleEvent(false, sninex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                }
                catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException bnex)
                {
                    SetBubbleEvent(false, bnex.Message);
                    PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                        if (ex.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                            PickOrderHelper.ShowSelector(form, tempUdo,
                                PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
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

        /// <summary>
        /// Finishes the update on the document from OnFormDataUpdateBefore, reloads its values into
        /// the form, then sets the Load user data source to 1.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    (tempUdo as ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the form has no Load data source yet. The catch then
                        // creates it as a short number of length 5 and sets it, so later updates
                        // on the same form take the first path.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                // Uses the application's active form rather than businessObjectInfo.CurrentForm.
                // The document is created outside the inner try, so a factory failure is rethrown
                // instead of cancelling the delete.
                form = ConnectionHolder.Application.Forms.ActiveForm;
                tempUdo = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    // The delete is cancelled when udo.CanDelete() returns false. It is also
                    // cancelled on any exception from loading, with that exception's message.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
            finally
            {
            }
        }

        /// <summary>
        /// After a record loads, a new document reads it from the form and applies its after-load
        /// changes, and pick quantities are made read-only. Errors here are shown through
        /// ExceptionHandler, and the bubble flag is left untouched.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                
                tempUdo =
    ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);




                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    PickOrderHelper.SetPickQtyEditable(form, false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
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

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            try
            {
                // True only when FormTypeEx is exactly "DORBEFEN_PickOrder". String == is ordinal
                // and case-sensitive, so any other form type is ignored by this handler.
                result = businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
            }
            catch (Exception ex)
            {
                throw;
            }

            return result;
        }
    }
}
