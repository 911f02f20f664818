/*
 * Handles SAP Business One form data events (add, update, delete, load) for forms of type
 * "DORBEFEN_PickReceipt" by keeping one pick receipt document object in step with the form. Before
 * add, update and delete, the handler clears that document, reads the form into it and runs its
 * checks; any failure cancels the event through SetBubbleEvent with a message. A serial or batch
 * quantity mismatch, thrown directly or as an inner exception, also opens the selector at the
 * first line managed by serial ("S") or batch ("B"). After update and load, document data is
 * written back into the form.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Static, so other code can call it with any form; it removes the rows of the four licence
        /// plate data tables, leaving the tables themselves in place.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            var tablesToClear = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (var tableName in tablesToClear)
            {
                frm.DataSources.DataTables.Item(tableName).Rows.Clear();
            }
        }

        #region Properties

        private IPickReceipt _udo;

        /// <summary>
        /// Created on first use through the factory with an empty string and the PickReceipt type,
        /// then reused by every event this handler instance receives, which is why each event calls
        /// Clean before LoadFromForm to drop data left from the previous form.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                return _udo;
            }
            set { _udo = value; }
        }
        #endregion

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form, while the after events use businessObjectInfo.CurrentForm.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form redrawing while the document writes into it; the finally
                // block unfreezes it even when validation throws.
                frm.Freeze(true);
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(frm, true);
                // A false result means a check failed; ErrorDescription then holds the reason
                // shown when the add is cancelled.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(frm))
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {                
                base.SetBubbleEvent(false, ex.Message);
                // Mismatch exceptions that arrive wrapped inside another exception still open the
                // matching selector, as in the direct catches above.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException) PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException) PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
            finally
            {
                frm.Freeze(false);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(frm, true);
                // The form is refreshed by LoadToForm before batchAdded is checked, so generated
                // items and validation results reach the form even when the update is then
                // cancelled.
                var batchAdded = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                ((API.Documents.PickReceipt.PickReceipt)udo).ValidatePickedItemsQuantity();
                ((UIUDOBean)udo).LoadToForm(frm);
                if (!batchAdded)
                {
                    // Cancels the update without a message when pick items could not be generated
                    // for the lines.
                    base.SetBubbleEvent(false);
                    return;
                }
                // Inventory limits are checked only after pick items were generated and quantities
                // validated; errorMessage carries the text shown on cancel.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out string errorMessage))
                {
                    base.SetBubbleEvent(false, errorMessage);
                    return;
                }

                // Unlike the add path, this path does not freeze the form.
                if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(frm))
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException) PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException) PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                ((UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)udo).LoadToForm(frm);
                // Marks the form through a "Load" user data source; if setting it throws, for
                // example because the source does not exist yet, the source is added as a short
                // number of size 5 and then set to "1".
                try { frm.DataSources.UserDataSources.Item("Load").Value = "1"; }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (System.Exception exc)
            {
                // Errors here are reported on the status bar instead of through SetBubbleEvent.
                ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        /// <summary>
        /// Deletion goes ahead only if the document read from the form passes CanDelete; otherwise
        /// ErrorDescription explains the cancel.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(frm);
                if (!udo.CanDelete())
                    base.SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception exc)
            {
                base.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// No action is needed before a record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the newly loaded record from the form into the document, then
            // LoadToFormAfterLoad writes the document's data back into the same form.
            var frm = businessObjectInfo.CurrentForm;
            try
            {

                frm.Freeze(true);
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(frm);
                ((UIUDOBean)udo).LoadToFormAfterLoad(frm);

            }
            catch (Exception e)
            {
                // A load error is displayed to the user.
                ExceptionHandler.DisplayException(e.Message, e, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_PickReceipt" are handled; this matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
