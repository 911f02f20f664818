/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_PickReceipt" form against one
 * pick receipt document object that is created when first used and then kept. The add, update and
 * delete before-handlers reset that object, fill it from the form, check it, and cancel the action
 * with SetBubbleEvent(false, ...) when a check fails. The after-handlers pass the action's outcome
 * to the same object, so they depend on the state the matching before-handler left in it. A serial
 * or batch quantity mismatch also opens a selector at the first line managed by serial ("S") or
 * batch ("B").
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        #region  UDO methods

        /// <summary>
        /// Removes only the rows of the four licence plate tables, so the table definitions stay on
        /// the form for later reuse.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] sources =
                                {
                        "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers"
                    };

            foreach (var source in sources)
            {
                frm.DataSources.DataTables.Item(source).Rows.Clear();
            }
        }



        /// <summary>
        /// Created through the factory with an empty string and the PickReceipt object type on
        /// first read, then shared by every event this handler instance receives; setting it to
        /// null makes the next read build a new one.
        /// </summary>
        private IPickReceipt udo { get => _udo ?? (_udo = (IPickReceipt)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PickReceipt)); set => _udo = value; }
        #endregion
        #region Event Processing

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form rather than businessObjectInfo.CurrentForm.
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // Resets the shared document before LoadFromForm refills it, because the instance
                // keeps the state of whatever event ran last.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    // LoadToFormBeforeAdd signals failure by returning false; the document's
                    // ErrorDescription becomes the message that cancels the add.
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Besides cancelling, opens the selector at the first serial-managed line so the
                // user can correct the serial numbers.
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Mismatch exceptions can also arrive wrapped in another exception; the inner
                // exception's type then picks the same selector as the direct catches.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd runs on the document exactly as OnFormDataAddBefore left it, since nothing
            // here reloads it from the form.
            var frm = businessObjectInfo.CurrentForm;
            (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            try
            {
                frm.Freeze(true);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add and delete, the update path does not freeze the form.
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // The result is kept for later, but the quantity check and LoadToForm run first,
                // so the form receives the regenerated picks even when the update is then
                // cancelled.
                var pickOk = Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(frm);
                if (!pickOk)
                {
                    // Cancels the update without a message when pick generation reported failure.
                    SetBubbleEvent(false);
                }
                else
                {
                    string errorText;
                    // Checked only after pick generation succeeded; errorText holds the message to
                    // show when a limit is broken.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out errorText))
                    {
                        SetBubbleEvent(false, errorText);
                    }
                    else
                    {
                        // Reached only when picks and inventory limits both passed.
                        if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                        {
                            SetBubbleEvent(false, udo.ErrorDescription);
                        }
                    }
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            // Reports the update's outcome to the document, then writes the document back to the
            // form.
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);

                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";  //if not event OnFormDataLoadAfter will run even so form was load with empty data source
                }
                catch
                {
                    // Item throws when the "Load" source is not yet on the form, so it is created
                    // here as a short number of size 5 and then set.
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                // Errors are only shown on the status bar, because the update has already happened
                // and cannot be cancelled here.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                // CanDelete false cancels the delete and shows the document's ErrorDescription.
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
                frm.Freeze(false);
            }
        }
        /// <summary>
        /// Nothing is checked before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                // Rebuilds the shared document from the freshly loaded form before
                // LoadToFormAfterLoad writes derived values back.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch (Exception ex)
            {
                // Load errors are displayed, not rethrown, and the load itself is not cancelled.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx equals this exact, case-sensitive ID reach the handlers
            // above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }

        #endregion
    }
}
