/*
 * Intercepts form data events (add, update, delete, load) for the pick receipt form and routes
 * each through one lazily created IPickReceipt object. Every before-handler that does work, and
 * the load-after handler, calls Clean, then reads the form into the object, then validates. A
 * failed check cancels the event through SetBubbleEvent(false, ...). Serial or batch quantity
 * mismatches also open a selector on the first line managed by "S" or "B". The one instance is
 * shared by all events, which is why Clean runs before each LoadFromForm.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    /// <summary>
    /// Handles data events only for the form type "DORBEFEN_PickReceipt"; HandleEvent checks the same
    /// string, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Backing field for the udo property; it stays null until first access and is then reused
        /// for every later event.
        /// </summary>
        private IPickReceipt _udo;
        /// <summary>
        /// Removes every row from the four named data tables on the given form, leaving the tables
        /// and their columns in place.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            foreach (var tableName in new List<string>() { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" })
            {
                frm.DataSources.DataTables.Item(tableName).Rows.Clear();
            }
        }

        /// <summary>
        /// Works on the active form rather than businessObjectInfo.CurrentForm. Freezing suppresses
        /// redraws while the object is loaded, and the finally block unfreezes the form even after
        /// the early return or an exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and passes the object's own error description to
                // the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                // Besides cancelling the add, this opens the selector at the first serial-managed
                // line so the user can correct quantities there.
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // A general exception may wrap a mismatch exception. Its inner exception is
                // checked so the matching selector still opens; any other error only cancels with
                // its message.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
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

        /// <summary>
        /// AfterAdd receives the success flag and runs outside the try block, so an exception from
        /// it propagates to the caller.
        /// </summary>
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
        /// Unlike the add handler, this path does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // The generation result is kept until after the quantity check and LoadToForm have
                // run. The form therefore shows the generated items even when the update is then
                // cancelled. Exceptions thrown by these steps go to the catch blocks below.
                var generateResult = PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(form);
                if (!generateResult)
                {
                    // Cancels without a message.
                    SetBubbleEvent(false);
                    return;
                }
                // Inventory limits are checked only once item generation has succeeded; a failure
                // cancels with the message produced by the check.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out string message))
                {
                    SetBubbleEvent(false, message);
                    return;
                }
                // Last gate before the update proceeds; a false result cancels with the object's
                // error description.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the form from the object after the update, and reports errors on the status bar
        /// instead of rethrowing them.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)udo).LoadToForm(form);

                try
                {
                    // If reading the "Load" user data source throws, which happens for example
                    // when it is absent, the catch creates it as a short number of size 5 and then
                    // sets the same value.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Deletion is cancelled when CanDelete returns false or when any step throws. LoadFromForm
        /// is called here without the extra true argument used by add and update.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);

                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals(string) is an ordinal, case-sensitive comparison, so the form type
            // must match exactly.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }

        /// <summary>
        /// An error raised here is shown through ExceptionHandler and does not cancel anything,
        /// because the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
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

        /// <summary>
        /// No work is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Creates the document through the factory on first use with an empty first argument and
        /// the PickReceipt type. The setter lets the shared instance be replaced.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt);
                }
                return _udo;
            }
            set => _udo = value;
        }
    }
}
