/*
 * Handles the data events of the pick receipt form. Before an add, update or delete, it rebuilds a
 * shared document object from the form's data and cancels the action with a message when checks
 * fail. After an add, update or load, it passes the result back to that object and refreshes the
 * form. The handlers share one lazily created document through the udo property, so each of them
 * calls Clean and reloads from the form before using it. Serial or batch quantity mismatches,
 * whether thrown directly or wrapped as an inner exception, open a selector at the first line
 * managed by serials ("S") or batches ("B").
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        public PickReceiptDataEventHandler()
        {
         
        }

        /// <summary>
        /// Created by the factory on first read and then reused by every later event on this
        /// handler instance. Callers cast it with "as" to UIUDOBean and PickReceipt, so if the
        /// object is not of those types the cast yields null and the following call throws
        /// NullReferenceException.
        /// </summary>
        IPickReceipt udo
        {
            get
            {

                if (_udo == null)
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                return _udo;
            }
            set { _udo = value; }

        }

        /// <summary>
        /// Empties the rows of the four licence plate tables on the given form, in the order
        /// listed.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] TablesToClear = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (string TableName in TablesToClear)
            {
                frm.DataSources.DataTables.Item(TableName).Rows.Clear();
            }
        }	
#region Form Data Events

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is read once, so the same form is frozen and unfrozen and passed to
            // the selector in the catch blocks.
            Form CachedActiveForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                CachedActiveForm.Freeze(true);

                // Clean comes first because the object is shared between events; without it,
                // values from an earlier event could mix with this form's data.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(CachedActiveForm,true);
                // A false result cancels the add and shows the object's own error description.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(CachedActiveForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException e)
            {

                SetBubbleEvent(false, e.Message);
                // The add is cancelled first, then the selector opens on the first serial-managed
                // line so the user can correct the quantities.
                PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));

            }
            catch (BatchNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception e)
            {
                // Any other exception also cancels the add. A mismatch that arrives wrapped still
                // opens the matching selector, while any other inner exception only shows the
                // message.
                SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (e.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }

                }
            }
            finally
            {
                // Runs after a success, a cancellation or an exception alike, so the form is never
                // left frozen.
                CachedActiveForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            try
            {

                CurrentForm.Freeze(true);
            }
            finally
            {
                CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CachedActiveForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(CachedActiveForm,true);

                // The result decides whether the update may proceed. The quantity check and
                // LoadToForm still run first, so the form shows the regenerated pick lines even
                // when the save is then cancelled.
                bool ProcessedLines = PickReceiptHelper.GeneratePickItemsForAllLines(CachedActiveForm, udo,true);

                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(CachedActiveForm);

                // Only allow saving the transaction if there were no errors while processing the pick lists table.
                if (!ProcessedLines)
                {
                    // Cancels without a message text.
                    SetBubbleEvent(false);
                    return;
                }

                // Inventory limits are checked only once the pick lines have been processed
                // without errors. The reason for a failure comes back through the out parameter.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out string ErrorMessage))
                {
                    SetBubbleEvent(false, ErrorMessage);
                    return;
                }

                // Final check; if it fails, the update is cancelled with the object's error
                // description.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(CachedActiveForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }

            catch (SerialNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));

            }
            catch (BatchNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception e)
            {
                // Same handling as for an add: the update is cancelled, and a wrapped mismatch
                // opens the serial or batch selector.
                SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }

                    if (e.InnerException is BatchNumberQuantityMissMatchException)
                    {

                        PickReceiptHelper.ShowSelector(CachedActiveForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }

            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            // After an update, the object receives the outcome, the form is refreshed from it, and
            // the "Load" user data source is set to "1".
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(CurrentForm);
                try
                {
                    // Any exception here is treated as the data source not existing. It is then
                    // added as a short number of size 5 and set.
                    CurrentForm.DataSources.UserDataSources.Item("Load").Value = "1";

                }
                catch
                {
                    CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    CurrentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }

            }
            catch (System.Exception ex)
            {
                // Errors are shown on the status bar and not rethrown.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CachedActiveForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                CachedActiveForm.Freeze(true);

                // Unlike an add or update, the form is loaded without the true flag before
                // CanDelete is asked; a false result cancels the delete with the object's message.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(CachedActiveForm);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
            }
            catch (Exception e)
            {
                // Any exception cancels the delete.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                CachedActiveForm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is checked before a load, so it always proceeds.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record is loaded, the object is rebuilt from the form and then adjusts the form
        /// through LoadToFormAfterLoad. Errors are shown through ExceptionHandler instead of being
        /// rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                CurrentForm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(CurrentForm);
                (udo as UIUDOBean).LoadToFormAfterLoad(CurrentForm);
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(exception.Message, exception, false);
            }
            finally
            {
                CurrentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_PickReceipt form type are handled here. The comparison is
            // case-sensitive.
            bool ret = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
            return ret;
        }
#endregion

    }
}
