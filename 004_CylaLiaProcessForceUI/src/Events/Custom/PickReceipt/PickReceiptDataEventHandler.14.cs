/*
 * Handles the pick receipt form's data events. Before add, update and delete, it rebuilds a shared
 * document object from the form and runs the document's checks. If a check fails, it cancels the
 * event with SetBubbleEvent(false, ...) and a message. After add, update and load, it hands the
 * outcome to the document and writes its state back onto the form. A serial or batch quantity
 * mismatch, raised directly or as an inner exception, opens the selector on the first line managed
 * by serial ("S") or batch ("B").
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the rows of the four licence plate data tables on the given form. Only rows are
        /// cleared; the tables themselves stay in place.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] sourceArray = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (string tableName in sourceArray)
                frm.DataSources.DataTables.Item(tableName).Rows.Clear();
        }

        /// <summary>
        /// Creates the document lazily on first read through UdoFactoryClass for the PickReceipt
        /// object type. The same instance then serves every later event, so each handler that loads
        /// it calls Clean first.
        /// </summary>
        private IPickReceipt udo
        {
            get { return _udo ?? (_udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt)); }
            set { _udo = value; }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form from the application's active form rather than from
            // businessObjectInfo.
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while the document is loaded, and the finally block
                // unfreezes the form even when an exception is caught.
                frm.Freeze(true);
                IUDOBean udo = (IUDOBean)this.udo;
                // Clears state left over from the previous event, since the document instance is
                // shared.
                udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(frm, true);
                // A false result cancels the add and shows the document's own error description.
                if (!(this.udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, ((IUDOBean)this.udo).ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                // Cancels the add first, then opens the selector at the first serial-managed line
                // so the quantities can be corrected.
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
                SetBubbleEvent(false, ex.Message);
                // Mismatches that arrive wrapped in another exception still lead to the matching
                // selector.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes ActionSuccess on, so the document sees whether the add actually went through.
            Form frm = businessObjectInfo.CurrentForm;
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

        /// <summary>
        /// Unlike add, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                IUDOBean udo = (IUDOBean)this.udo;
                udo.Clean();

                (this.udo as UIUDOBean).LoadFromForm(frm, true);
                // Pick items are generated and their quantities validated before anything is
                // checked. The form is then refreshed, so the generated lines show up even when
                // the update is cancelled below.
                bool isDone = PickReceiptHelper.GeneratePickItemsForAllLines(frm, this.udo, true);
                (this.udo as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();

                (this.udo as UIUDOBean).LoadToForm(frm);

                // Incomplete generation cancels the update with no message.
                if (!isDone)
                {
                    SetBubbleEvent(false);
                    return;
                }

                string msg;
                // The inventory limit check supplies its own message through the out parameter.
                if(!PickReceiptEventHandler.ValidateInventoryLimits(this.udo, out msg))
                {
                    SetBubbleEvent(false, msg);
                    return;
                }

                // The final check runs only after the earlier checks pass.
                if (!(this.udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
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
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
        }

        /// <summary>
        /// Errors here go to the status bar as a short error message instead of cancelling the
        /// event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);

                try
                {
                    // Marks the form by setting the "Load" user data source to "1".
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // If reading "Load" throws, the data source is created as a short number of
                    // size 5 and then set.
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
            // Unlike add and update, LoadFromForm is called here without the true flag.
            Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                frm.Freeze(true);
                IUDOBean udo = (IUDOBean)this.udo;
                udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(frm);
                // The document's CanDelete decides whether the delete goes ahead; a refusal
                // carries its error description.
                if (!((IUDOBean)this.udo).CanDelete())
                    SetBubbleEvent(false, ((IUDOBean)this.udo).ErrorDescription);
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

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        /// <summary>
        /// Rebuilds the document from the newly loaded record and lets it adjust the form. Failures
        /// are shown through ExceptionHandler instead of cancelling.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);
                IUDOBean udo = (IUDOBean)this.udo;
                udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(frm);
                (this.udo as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches "DORBEFEN_PickReceipt" are handled here;
            // the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
