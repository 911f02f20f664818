/*
 * Handles SAP Business One form data events (add, update, delete and load) for pick receipt forms
 * by moving data between the form and one pick receipt document object. Each "before" handler
 * cleans that object, reads the form into it, then validates or prepares it. If a step fails, the
 * handler cancels the event with SetBubbleEvent(false, ...). The "after" handlers pass the outcome
 * to the document and refresh the form. A serial or batch quantity mismatch, whether thrown
 * directly or as an inner exception, opens a selector on the first line managed by serial ("S") or
 * batch ("B").
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Lazily created on first read through the factory and then reused by every handler of
        /// this instance, so its state carries over between events until Clean is called. Setting
        /// null makes the next read create a fresh document.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfPickReceiptNew);
                }

                return _udo;
            }

            set { _udo = value; }
        }

        /// <summary>
        /// Empties the rows of four license plate data tables on the given form. If looking up one
        /// of the tables fails, the exception propagates and the tables earlier in the list stay
        /// cleared.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            try
            {
                foreach (var item in new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" })
                {
                    frm.DataSources.DataTables.Item(item).Rows.Clear();
                }
            }
            catch (Exception)
            {
               throw;
            }
        }

        public PickReceiptDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Taken from the application's active form rather than from businessObjectInfo.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Freezing suspends redraws while data is moved, and the finally block unfreezes
                // the form even when an exception is caught.
                form.Freeze(true);

                // Clears state left on the shared document by an earlier event before the form is
                // read into it.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and shows the document's own error text.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException exception)
            {
                this.SetBubbleEvent(false, exception.Message);
                // Catch order matters: the two mismatch types must come before the general
                // Exception clause, or they would be handled without opening the selector.
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException batchexception)
            {
                this.SetBubbleEvent(false, batchexception.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
                // A mismatch can also arrive wrapped, so the outer message is shown and the inner
                // type still decides which selector opens.
                if (exc.InnerException != null)
                {
                    if (exc.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (exc.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            try
            {
                form.Freeze(true);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // The generation result is held back until validation has run and the document has
                // been written back to the form, so the form shows the generated lines even when
                // the update is cancelled.
                var generateResult = PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                (udo as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(form);
                if (!generateResult)
                {
                    // Cancels the update without a message.
                    this.SetBubbleEvent(false);
                    return;
                }
                string message;
                // A failed inventory limit check cancels the update and shows the message it
                // returns.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out message))
                {
                    SetBubbleEvent(false, message);
                    return;
                }

                // Runs only after both earlier checks pass; a false result cancels with the
                // document's error text.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException exception)
            {
                this.SetBubbleEvent(false, exception.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException batchexception)
            {
                this.SetBubbleEvent(false, batchexception.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
                if (exc.InnerException != null)
                {
                    if (exc.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (exc.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);

                // Refresh Mode Hack
                try
                {
                    // Sets the "Load" user data source to "1". If the source does not exist, Item
                    // throws, and the catch creates it as a short number of size 5 and then sets
                    // it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception exc)
            {
                // The save has already happened, so errors are only reported on the status bar and
                // nothing is cancelled.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message,
                    BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);


                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result from CanDelete cancels the delete and shows the document's error
                // text.
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // Errors are passed to the shared exception handler instead of cancelling, because
                // the load has already completed.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(exc.Message, exc, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_PickReceipt reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is case-sensitive, and a null FormTypeEx would throw here instead of
            // returning false.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
