/*
 * Handles the data events of the pick receipt form, keeping one cached document object in step
 * with the form. Before an add, update or delete, the object is reset, filled from the active form
 * and checked, and a failed check cancels the event through SetBubbleEvent(false, message). A
 * quantity mismatch on serial- or batch-managed lines also opens a selector on the first such
 * line. After an add, update or load, the object receives the outcome and writes its data back to
 * the form. The add-after and update-after handlers do not reset or reload the object, so they
 * rely on the state left by the matching before-event.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.ErrorStackPattern;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the rows of the four listed data tables on the given form and leaves their
        /// columns in place. It is static, so it can be called without a handler instance.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            var tables = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (var table in tables)
                frm.DataSources.DataTables.Item(table).Rows.Clear();
        }

        /// <summary>
        /// Created lazily on first read through the factory with an empty string and the
        /// PickReceipt object type. The same instance is then shared by every event handler in this
        /// class until the setter replaces it. Setting it to null makes the next read create a new
        /// one.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                return _udo ?? (_udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt));
            }
            set
            {
                _udo = value;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Declared outside the inner try so the catch blocks and the finally can still use
                // the form after a failure.
                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form redrawing while it is read and rewritten, and the
                    // finally always unfreezes it, even when an exception is caught.
                    frm.Freeze(true);
                    // Clean runs before LoadFromForm so that values from an earlier event on the
                    // shared object are not mixed into this document.
                    udo.Clean();
                    (udo as UIUDOBean).LoadFromForm(frm, true);

                    // A false result cancels the add, and ErrorDescription supplies the text shown
                    // to the user.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (SerialNumberQuantityMissMatchException ex)
                {
                    // The serial mismatch is caught before the general handler so the selector can
                    // open on the first line for which "S" is passed.
                    SetBubbleEvent(false, ex.Message);
                    PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex)
                {
                    // Same as the serial case, but "B" is passed to find the first batch-managed
                    // line.
                    SetBubbleEvent(false, ex.Message);
                    PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception ex)
                {
                    // Any other failure also cancels the add. A mismatch wrapped one level deep in
                    // InnerException still opens the matching selector, but deeper nesting is not
                    // examined.
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        }
                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                        }
                    }
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterAdd receives the success flag of the add that just ran. The object is not
                // cleaned here, so it still holds what OnFormDataAddBefore loaded.
                var frm = businessObjectInfo.CurrentForm;

                ((UIUDOBean)udo).AfterAdd(businessObjectInfo.ActionSuccess);
                try
                {
                    frm.Freeze(true);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add and delete handlers, this path does not freeze the form.
                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    udo.Clean();
                    (udo as UIUDOBean).LoadFromForm(frm, true);

                    // The result is kept for later. Validation and LoadToForm still run first, so
                    // the form shows the generated pick items even when the update is then
                    // cancelled.
                    var pickItemsGenerated = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);

                    (udo as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();

                    (udo as UIUDOBean).LoadToForm(frm);

                    // Cancels the update without a message when pick item generation reported
                    // false.
                    if (!pickItemsGenerated)
                    {
                        SetBubbleEvent(false);
                        return;
                    }


                    // Inventory limits are checked only after pick items were generated and
                    // quantities validated. On failure, limitMessage carries the text for the
                    // cancellation.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out var limitMessage))
                    {
                        SetBubbleEvent(false, limitMessage);
                        return;
                    }

                    // This is the final gate: a false result cancels the update with the object's
                    // ErrorDescription.
                    if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(frm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (SerialNumberQuantityMissMatchException ex)
                {
                    // Handles the same exceptions as the add path, opening the selector on the
                    // first line passed "S" or "B".
                    SetBubbleEvent(false, ex.Message);
                    PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception ex)
                {
                    // A wrapped mismatch in InnerException opens the same selector as a direct
                    // one.
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        }
                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        {
                            PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The object still holds the data loaded in OnFormDataUpdateBefore, and it is
                // reported the outcome before being written back to the form.
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (udo as UIUDOBean).LoadToForm(frm);
                    try
                    {
                        // Sets the "Load" user data source to "1". If reading it throws, the catch
                        // adds it as a short number of size 5 and then sets it, so later runs
                        // reuse the existing source.
                        frm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        frm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                catch (Exception ex)
                {
                    // Because the update has already happened, errors here are shown on the status
                    // bar instead of cancelling anything.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    udo.Clean();
                    (udo as UIUDOBean).LoadFromForm(frm);

                    // A false CanDelete cancels the delete and shows ErrorDescription. Exceptions
                    // below cancel it the same way.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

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
            try
            {
                // Fires after a stored document is shown. The object is reset and reloaded from
                // the form, then LoadToFormAfterLoad writes its derived data back.
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    udo.Clean();
                    (udo as UIUDOBean).LoadFromForm(frm);
                    (udo as UIUDOBean).LoadToFormAfterLoad(frm);
                }
                catch (Exception ex)
                {
                    // Load errors are displayed through ExceptionHandler and do not stop the load.
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_PickReceipt" are handled; events from every other form type
        /// are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals here is ordinal and case-sensitive, so only an exact match of the form
            // type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }

}
