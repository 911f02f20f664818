/*
 * Handles data events of the DORBEFEN_PickReceipt form by keeping one pick receipt document object
 * in step with the form. Before add, update and delete, the document is cleaned, refilled from the
 * form and checked. A failed check calls SetBubbleEvent(false, ...) to stop the operation and show
 * a message. A serial or batch quantity mismatch also opens a selector on the first line
 * concerned. After add, update and load, the same object is told the outcome or reloaded and
 * written back, and several handlers freeze the form while they work.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Created on first read through the factory for the pick receipt object type, then shared
        /// by every event of this handler instance. Each Before or Load handler therefore calls
        /// Clean before refilling it, and the After handlers act on whatever state the earlier
        /// handler left.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                }
                return _udo;
            }

            set
            {
                this._udo = value;
            }
        }
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo as in
            // the After and Load handlers.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The finally block unfreezes the form even when loading or validation throws.
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
               
                // LoadToFormBeforeAdd returning false cancels the add, with the document's
                // ErrorDescription as the message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                // The add is cancelled first, then the selector opens at the line
                // GetFirstLineNumManagedBy finds for "S", which is paired here with the
                // serial-number mismatch.
                this.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo,"S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                // Same as the serial case, but the line lookup uses "B" for the batch-number
                // mismatch.
                this.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                // A mismatch can also arrive wrapped in another exception. Only the immediate
                // InnerException is inspected, and the matching type opens its selector after the
                // cancel.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));

                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public static void ClearLicencePlateDataTables(SAPbouiCOM.Form frm)
        {
            // Clears the rows of these four data tables on the given form, keeping the tables
            // themselves. The method is static and uses no document state.
            string[] dataTableUids = new string[] {
                "LPLHeader",
                "LPLItems",
                "LPLBatchNumbers",
                "LPLSerialNumbers"
            };

            foreach (string dataTableUid in dataTableUids)
            {
                frm.DataSources.DataTables.Item(dataTableUid).Rows.Clear();
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd gets ActionSuccess and works on the document loaded in OnFormDataAddBefore,
            // since udo is neither cleaned nor reloaded here.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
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
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);

                // The result of GeneratePickItemsForAllLines decides readiness. LoadToForm writes
                // the document back before that result is acted on, so the form reflects the
                // document even when the update is then cancelled.
                var readyForReceipt = Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                (this.udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (this.udo as UIUDOBean).LoadToForm(form);
                if (!readyForReceipt)
                {
                    // A receipt that is not ready cancels the update without a message of its own.
                    this.SetBubbleEvent(false);
                }
                else
                {
                    string message;
                    // Checks run in order: readiness, then ValidateInventoryLimits with its out
                    // message, then LoadToFormBeforeUpdate. The first failure cancels the update
                    // and skips the later checks.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(this.udo, out message))
                    {
                        this.SetBubbleEvent(false, message);
                    }
                    else
                    {
                        if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        {
                            this.SetBubbleEvent(false, udo.ErrorDescription);
                        }
                    }
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                // The handling mirrors OnFormDataAddBefore: cancel with the exception message,
                // then open the selector on the first line found for "S".
                this.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                // The batch case uses "B" for the line lookup.
                this.SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
                // Only one level of wrapping is checked for the mismatch types.
                if(ex.InnerException != null)
                {
                    if(ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
                
            }

        }
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Sets the form's Load user data source to 1. If Item throws, the source is
                    // treated as absent: it is added as a short number of length 5 and then set.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch(Exception ex)
            {
                // Errors after an update are only shown as a short error on the status bar;
                // SetBubbleEvent is not called here.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the delete goes ahead, and its ErrorDescription
                // becomes the cancel message.
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch(Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Rebuilds the document from the freshly loaded form, then LoadToFormAfterLoad writes
            // its derived state back.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // Load errors are displayed through ExceptionHandler rather than by cancelling the
                // event.
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_PickReceipt are handled; the comparison is exact and
            // case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
