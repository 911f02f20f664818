/*
 * Handles the data events (add, update, delete, load) of the SAP Business One pick receipt form by
 * moving form contents through one lazily created pick receipt document object. The add, update
 * and delete before-handlers call Clean on that object, read the form into it and validate it,
 * cancelling the event through SetBubbleEvent(false, ...) when a check fails or throws. Serial or
 * batch quantity mismatch errors also open a selector on the first line managed that way. The
 * object is shared by every handler of an instance, which is why Clean precedes each LoadFromForm.
 * HandleEvent restricts handling to the "DORBEFEN_PickReceipt" form type.
 */
#region

using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Built by the factory on first read and cached in _udo, so later events reuse the same
        /// document object until the setter replaces it.
        /// </summary>
        private IPickReceipt udo { get { return _udo ?? (_udo = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt_Object)); } set { _udo = value; } }

        /// <summary>
        /// Empties the rows of the four licence plate data tables, while their definitions stay on
        /// the form.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            foreach (var dt in new[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" })
            {
                frm.DataSources.DataTables.Item(dt).Rows.Clear();
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form redrawing while data is read and written back; the
                // finally block unfreezes it even when validation throws.
                frm.Freeze(true);
                udo.Clean();

                ((UIUDOBean)udo).LoadFromForm(frm, true);

                // A false result cancels the add and shows the document's ErrorDescription in the
                // client.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // "S" picks the first line managed by serial numbers, so the user lands on the
                // line that needs correcting.
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Mismatch errors can also arrive wrapped in another exception, so the inner
                // exception is checked to open the same selector.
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd is told whether the add itself succeeded.
            Form frm = businessObjectInfo.CurrentForm;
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add, update does not freeze the form.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(frm, true);
                // The returned flag is only checked after validation and LoadToForm, so the form
                // shows the generated pick items even when the update is then cancelled.
                var isAllPickItemsGenerated = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                ((global::CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt)udo).ValidatePickedItemsQuantity();
                ((UIUDOBean)udo).LoadToForm(frm);

                if (!isAllPickItemsGenerated)
                {
                    // Cancels the update without a message text.
                    SetBubbleEvent(false);
                    return;
                }

                string sInvLimitsErrorMsg;

                // On failure the out parameter holds the message shown to the user.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out sInvLimitsErrorMsg))
                {
                    SetBubbleEvent(false, sInvLimitsErrorMsg);
                    return;
                }

                // Runs only after pick items and inventory limits pass; a false result cancels
                // with ErrorDescription.
                if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }

            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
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
                // As in add, any exception cancels the update, and wrapped mismatch errors still
                // open the selector.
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            // Errors here go to the status bar instead of cancelling, since the update has already
            // run.
            try
            {
                ((UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)udo).LoadToForm(frm);
                try
                {
                    // Marks the form with "1" in the "Load" user data source; if setting it
                    // throws, the source is created as a short number of size 5 and then set.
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
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // LoadFromForm is called without the second argument that add and update pass.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(frm);

                // A document that may not be deleted cancels the event with the reason from
                // ErrorDescription.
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
        /// Nothing is done before a record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the event's form rather than the active form, since loading may not come from
            // the window in front.
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(frm);
                ((UIUDOBean)udo).LoadToFormAfterLoad(frm);
            }
            catch (Exception ex)
            {
                // A failure is displayed but does not cancel anything, because loading has already
                // happened.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive comparison; any other form type is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
