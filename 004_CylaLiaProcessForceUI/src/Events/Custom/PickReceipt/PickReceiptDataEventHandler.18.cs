/*
 * Handles SAP Business One data events (add, update, delete, load) for pick receipt forms by
 * copying the form into one lazily created pick receipt document, validating it and writing the
 * results back to the form. Each "before" handler cleans that shared document, loads it from the
 * active form and cancels the event with SetBubbleEvent(false, message) when a check fails. Serial
 * or batch quantity mismatches also open a selector on the first line managed by serial ("S") or
 * batch ("B"). The "after" handlers pass the action's success flag to the same instance, so they
 * work on the state loaded by the matching before step.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Warehouse;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    /// <summary>
    /// Receives data events only for forms whose FormTypeEx is "DORBEFEN_PickReceipt"; HandleEvent
    /// applies the same test.
    /// </summary>
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal class PickReceiptDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Cached document shared by every event this handler instance receives, which is why each
        /// handler calls Clean before loading the form into it.
        /// </summary>
        IPickReceipt _udo;

        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                {
                    // Created on first access with an empty string and ObjectTypes.PickReceipt.
                    // Later reads return this same instance unless the setter replaces it.
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                }
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }

        /// <summary>
        /// Empties the rows of the four licence plate data tables but keeps the tables themselves,
        /// so their column definitions stay on the form.
        /// </summary>
        public static  void ClearLicencePlateDataTables(Form frm)
        {
            string[] lstDataTable = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (string str in lstDataTable)
            {
                frm.DataSources.DataTables.Item(str).Rows.Clear();
            }
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form rather than businessObjectInfo.CurrentForm; the other before
            // handlers do the same.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // Clean drops state left from an earlier event before LoadFromForm reads the
                // current form into the document.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);



                // A false result cancels the add and shows the document's ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
            }
            catch (SerialNumberQuantityMissMatchException snqmme)
            {
                SetBubbleEvent(false, snqmme.Message);
                // Once the add is cancelled, the selector opens on the first serial-managed line
                // so the user can correct the numbers.
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bnqmme)
            {
                SetBubbleEvent(false, bnqmme.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Catches mismatch exceptions that arrive wrapped in another exception and opens
                // the same selectors as the typed catches above.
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
            // ActionSuccess from the add is passed to AfterAdd on the instance that
            // OnFormDataAddBefore loaded.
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
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // Quantity validation and LoadToForm run before this response is checked. The form
                // therefore shows the generated pick items even when the update is then cancelled.
                var response = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(frm);
                if (!response)
                {
                    SetBubbleEvent(false);
                    return;
                }

                // Inventory limits are checked by PickReceiptEventHandler, and its error text
                // becomes the cancellation message.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out string error))
                {
                    SetBubbleEvent(false,error);
                    return;
                }
                    

                // This is the last step, so unlike the add handler no return follows the
                // cancellation.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException snqmme)
            {
                SetBubbleEvent(false, snqmme.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bnqmme)
            {
                SetBubbleEvent(false, bnqmme.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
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
            Form f = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(f);
                try
                {
                    // Item fails when the form has no "Load" data source. The catch then creates
                    // it as a short number of size 5 and sets it. For example, the first update on
                    // a form creates "Load", and later updates only set it to "1".
                    f.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    f.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    f.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                // Failures here only produce a short error on the status bar; the event is not
                // cancelled.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                // The delete goes ahead only if CanDelete allows it. The form is loaded without
                // the true flag that the add and update handlers pass.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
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
        /// No work is done before a load.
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
                // After the record has loaded, the document is rebuilt from the form and
                // LoadToFormAfterLoad then writes its results back.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch (Exception ex)
            {
                // Load failures are shown through ExceptionHandler rather than a bubble-event
                // message.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                frm.Freeze(false);
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison, matching the EnableEvent attribute value.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
