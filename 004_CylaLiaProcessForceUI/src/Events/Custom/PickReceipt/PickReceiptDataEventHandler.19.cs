/*
 * Handles data events (add, update, delete, load) for one form type and keeps that form in step
 * with a single pick receipt document object. Before-events clean the object, load it from the
 * active form and validate it. On failure they call SetBubbleEvent(false, message). After-events
 * pass the action's success flag to the object and write it back to the form. Serial or batch
 * quantity mismatches, thrown directly or as an inner exception, also open a selector at the first
 * line managed by "S" or "B". One udo instance serves every event, so each handler that loads it
 * calls Clean first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same string, so only that form type's events
    /// are handled here.
    /// </summary>
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Clears the rows of four fixed licence plate data tables on the given form, in list
        /// order. If a lookup or clear throws, the exception propagates and the tables after it
        /// keep their rows.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            try
            {
                string[] licencePlatesTables = { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
                foreach (var licencePlateTable in licencePlatesTables)
                    frm.DataSources.DataTables.Item(licencePlateTable).Rows.Clear();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Backing field for udo. It stays null until udo is first read.
        /// </summary>
        private IPickReceipt _udo;

        /// <summary>
        /// Creates the document through the factory on first read, with an empty string and the
        /// PickReceipt object type, then reuses it for all later events. Assigning null makes the
        /// next read create a new one.
        /// </summary>
        private IPickReceipt udo { get { return _udo ?? (_udo = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt)); } set => _udo = value; }

        /// <summary>
        /// Validates a new pick receipt before it is saved. It reads the active form rather than
        /// businessObjectInfo.CurrentForm and freezes it while the object writes back.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    // Clean runs before loading so values left from an earlier event do not mix
                    // into this form's data.
                    udo.Clean();
                    ((UIUDOBean)udo).LoadFromForm(activeForm, true);
                    // A false result from the before-add write-back cancels the add with the
                    // object's own error text.
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(activeForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (SerialNumberQuantityMissMatchException ex)
                {
                    // Cancels the add, then opens the selector at the first serial-managed line so
                    // numbers can be assigned.
                    SetBubbleEvent(false, ex.Message);
                    PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex2)
                {
                    SetBubbleEvent(false, ex2.Message);
                    PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception ex)
                {
                    // Any other error still cancels the add. When it wraps a serial or batch
                    // mismatch, the matching selector opens as in the specific catches.
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException)
                            PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                            PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
                finally
                {
                    // Unfreezing in finally keeps the form responsive even when loading or
                    // validation throws.
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Tells the object whether the add actually succeeded, using the ActionSuccess flag from
        /// the event.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = businessObjectInfo.CurrentForm;
                ((UIUDOBean)udo).AfterAdd(businessObjectInfo.ActionSuccess);
                try
                {
                    activeForm.Freeze(true);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates an update. Steps: load from the form, generate pick items for every line,
        /// check picked quantities, write back to the form. Only then is the generation status
        /// checked, so generated items appear even if the update is cancelled. Unlike add, the form
        /// is not frozen here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    udo.Clean();
                    ((UIUDOBean)udo).LoadFromForm(activeForm, true);
                    // ValidatePickedItemsQuantity below runs even when status is false. A mismatch
                    // it throws is handled by the catches further down.
                    bool status = PickReceiptHelper.GeneratePickItemsForAllLines(activeForm, udo, true);
                    (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                    ((UIUDOBean)udo).LoadToForm(activeForm);
                    if (!status)
                    {
                        // A failed generation cancels the update with no message text.
                        SetBubbleEvent(false);
                        return;
                    }
                    
                    string message;
                    // Inventory limits are checked after pick items exist. On failure the out
                    // message becomes the cancel text.
                    if (Events.Custom.PickReceipt.PickReceiptEventHandler.ValidateInventoryLimits(udo, out message) == false)
                    {
                        SetBubbleEvent(false, message);
                        return;
                    }
                    // Last gate: a false result from the before-update write-back cancels with the
                    // object's error text.
                    if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(activeForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (SerialNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (BatchNumberQuantityMissMatchException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException is SerialNumberQuantityMissMatchException )
                            PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        if (ex.InnerException is BatchNumberQuantityMissMatchException)
                            PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            catch (Exception ex) {
                throw;
            }
        }

        /// <summary>
        /// Reports the update result to the object, then refreshes the form from it. Errors here go
        /// to the status bar as a short error message and are not rethrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = businessObjectInfo.CurrentForm;
                try
                {
                    ((UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((UIUDOBean)udo).LoadToForm(activeForm);

                    // Sets the "Load" user data source to "1". If reading it throws, it is added
                    // as a short number of length 5 and then set.
                    try
                    {
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                catch (Exception ex) {                     
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex) {
                throw;
            }
        }
        /// <summary>
        /// Loads the object without the extra true argument used by add and update, then asks it
        /// whether deletion is allowed. A false answer cancels with its error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    udo.Clean();
                    ((UIUDOBean)udo).LoadFromForm(activeForm);
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);

                }
                catch (Exception ex)
                {
                    // Any exception during the check cancels the delete and shows its message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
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
        /// <summary>
        /// Rebuilds the object from the loaded form and lets it adjust the form. Errors are shown
        /// through ExceptionHandler and not rethrown, so the load itself goes ahead.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = businessObjectInfo.CurrentForm;
                try
                {
                    activeForm.Freeze(true);
                    udo.Clean();
                    ((UIUDOBean)udo).LoadFromForm(activeForm);
                    ((UIUDOBean)udo).LoadToFormAfterLoad(activeForm);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DisplayException(ex.Message, ex, false);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match of FormTypeEx. A null FormTypeEx
        /// throws, and that exception is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
