/*
 * Handles data events of the pick receipt form. Before an add, update or delete, it copies the
 * form into a lazily created pick receipt object, lets that object validate or prepare the data,
 * and cancels the event with a message when that fails. After an add, update or load, it passes
 * the outcome back to the object or fills the form from it. The one cached object is shared by
 * every handler, so each handler that reads the form calls Clean and then LoadFromForm to drop
 * state left from the previous event. A serial or batch quantity mismatch, thrown directly or as
 * an inner exception, opens a selector at the first line managed that way so the user can correct
 * it.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.CrossWhsPrForm;
using CylaLia.ProcessForce.API.Documents.PLPForm.Batch;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Clears only the rows of the four licence plate data tables, so the tables and their
        /// columns stay on the form for later fills.
        /// </summary>
        static public void ClearLicencePlateDataTables(Form frm)
        {
            foreach (string ItemUID in new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" })
            {
                frm.DataSources.DataTables.Item(ItemUID).Rows.Clear();
            }
        }

        public PickReceiptDataEventHandler() { }

        /// <summary>
        /// Created on first access through the factory with an empty key, then kept by this handler
        /// instance. Setting it to null makes the next read create a fresh object.
        /// </summary>
        private API.Documents.PickReceipt.IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = (API.Documents.PickReceipt.IPickReceipt)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udo_PickReceipt);

                }
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }
        #region Form Events
        /// <summary>
        /// Runs before a new pick receipt is saved. The object is reset and filled from the form,
        /// then LoadToFormBeforeAdd prepares the form, and a false result cancels the add with the
        /// object's error text.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)

        {
            // The form is taken from the application's active form rather than from
            // businessObjectInfo, so the pick receipt form must be the one in focus when the event
            // fires.
            Form frm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // Clean comes before LoadFromForm because the cached object still holds data from
                // the last event handled.
                udo.Clean();
                (udo as API.Core.UIUDOBean).LoadFromForm(frm, true);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException snex)
            {
                // The add is cancelled, and the selector opens at the first line whose management
                // code is S, so the user can fix the serial counts there. The batch branch does
                // the same with code B.
                SetBubbleEvent(false, snex.Message);
                var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S");
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
            }
            catch (BatchNumberQuantityMissMatchException bnex)
            {
                SetBubbleEvent(false, bnex.Message);
                var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B");
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
            }

            catch (Exception ex)
            {
                // A wrapped mismatch lands here. After the generic message cancels the event, the
                // inner exception is checked so the matching selector still opens.
                SetBubbleEvent(false, ex.Message);

                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S");
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B");
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
                    }
                }
            }
            finally
            {
                // Unfreezing in finally redraws the form even when the add is cancelled or throws.
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// After the add, the object receives the success flag from the event. This call sits
        /// outside the try, so an exception from it leaves the handler.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            (udo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            try
            {
                frm.Freeze(true);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Before an update, the object is reloaded from the form, pick items are generated for all
        /// lines, and picked quantities are validated. The form is then refilled from the object
        /// before any check can cancel the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            string validateMsg;

            try
            {
                udo.Clean();
                (udo as API.Core.UIUDOBean).LoadFromForm(frm, true);

                // Succeed is acted on only after validation and LoadToForm, so the form shows the
                // generated pick items even when the update is cancelled.
                bool Succeed = Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();

                (udo as API.Core.UIUDOBean).LoadToForm(frm);

                if (!Succeed)
                {
                    // Cancels the update with no message of its own.
                    SetBubbleEvent(false);
                }
                else
                {
                    // Inventory limits are checked only when generation succeeded, and
                    // LoadToFormBeforeUpdate runs only after both checks pass.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out validateMsg))
                    {
                        SetBubbleEvent(false, validateMsg);
                    }
                    else
                    {
                        if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(frm))
                            SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
            }
            catch (SerialNumberQuantityMissMatchException snqmme)
            {
                SetBubbleEvent(false, snqmme.Message);
                var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S");
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
            }
            catch (BatchNumberQuantityMissMatchException bnqmme)
            {
                SetBubbleEvent(false, bnqmme.Message);
                var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B");
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S");
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        var lineNum = PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B");
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, lineNum);
                    }
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as API.Core.UIUDOBean).LoadToForm(frm);
                // Sets the Load user data source to 1. If setting it throws, the catch adds the
                // source as a short number of size 5 and sets it again.
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch 
                {
                    frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                // Errors here only reach the status bar, because the update has already happened
                // and there is no event left to cancel.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as API.Core.UIUDOBean).LoadFromForm(frm);
                // CanDelete decides from the data just loaded, and a false result cancels the
                // delete with the object's error text.
                if (!udo.CanDelete()) 
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch(Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

            }
            finally
            {
                frm.Freeze(false);

            }
        }

        /// <summary>
        /// Nothing is done before a load; the object is refreshed from the form in
        /// OnFormDataLoadAfter.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the event here, not from the active form.
            Form frm =businessObjectInfo.CurrentForm;

            try
            {
                {
                    frm.Freeze(true);
                    udo.Clean();
                    (udo as API.Core.UIUDOBean).LoadFromForm(frm);
                    (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(frm);
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown to the user without cancelling anything, since the record
                // is already on the form.
                Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        #endregion

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The check is exact and case-sensitive, so only forms of type DORBEFEN_PickReceipt are
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
