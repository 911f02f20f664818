/*
 * Handles SAP Business One data events (add, update, delete, load) for forms of type
 * "DORBEFEN_PickReceipt" by mirroring the form into a lazily created pick receipt document object.
 * Before an add, update or delete, that object is cleaned, refilled from the active form and
 * checked. A false check or an exception cancels the event through SetBubbleEvent with a message.
 * A serial or batch quantity mismatch, thrown directly or as an inner exception, also opens a
 * selector on the first line managed by "S" or "B". After-events pass the action's success flag
 * back to the object and refresh the form from it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Interfaces.Schema;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.UI.Events.Interfaces;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Messages;
using CylaLia.Core.UI.Messages.RequestInformation;
using CylaLia.Core.UI.Messages.RequestInformation.Messages;
using CylaLia.Core.UI.Messages.Warning;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Documents.PickReceipt.Items;
using DBIndexes = CylaLia.ProcessForce.API.DBIndexes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Interfaces;
using SIT = SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt 
{
    /// <summary>
    /// The form type named here is the same one HandleEvent tests, so the handler is enabled for
    /// exactly the forms it accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent 
    {
        #region UDO

        /// <summary>
        /// Backing field for udo; stays null until udo is first read, and the setter can replace
        /// it.
        /// </summary>
        IPickReceipt _udo;

        IPickReceipt udo
        {
            get
            {
                // Built once through the factory with an empty string and the pick receipt object
                // type, then shared by every handler method of this instance, which is why each
                // before-event calls Clean before LoadFromForm.
                if (_udo == null)
                    _udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }

        #endregion

        #region 'Handle event' methods

       [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Before-events take the application's active form instead of
            // businessObjectInfo.CurrentForm.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while the form is read and written back; the finally
                // block unfreezes it even when an exception escapes.
                frm.Freeze(true);
                // Clean BeforeChange the data bindings
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // LoadToFormBeforeAdd returns false when the document may not be added, and
                // ErrorDescription then carries the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Besides cancelling, this opens the selector on the first line whose item is
                // managed by "S" so the user can correct the quantities.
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
                // A mismatch exception wrapped inside another exception is unwrapped here so the
                // same selector still opens; both types are tested independently.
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

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After-events use businessObjectInfo.CurrentForm rather than the active form.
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

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // The form is written back from the object before generated is checked, so
                // generated pick items and the quantity check's effects reach the form even when
                // the update is then cancelled.
                var generated = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                (udo as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(frm);
                
                if(!generated)
                {
                    // A failed generation cancels the update with no message text.
                    SetBubbleEvent(false);
                    return;
                }
                else
                {
                    string error;
                    // Inventory limits are only checked once pick items were generated; error is
                    // filled when the check fails.
                    if(!CylaLia.ProcessForce.UI.Events.Custom.PickReceipt.PickReceiptEventHandler.ValidateInventoryLimits(udo, out error))
                    {
                        SetBubbleEvent(false, error);
                        return;
                    }
                }
                // Last gate: LoadToFormBeforeUpdate returning false cancels with the object's
                // ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);
                try
                {
                    // Item throws when the "Load" user data source does not exist yet, so the
                    // catch creates it as a short number of size 5 and then sets it to "1".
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
                // The update has already happened, so failures are only reported on the status bar
                // instead of cancelling anything.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // Clean BeforeChange the data bindings
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                // CanDelete decides whether deletion may go ahead; on false the delete is
                // cancelled with ErrorDescription.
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

        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                // Reloads the shared object from the newly loaded form before LoadToFormAfterLoad
                // writes derived data back.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch (Exception ex)
            {
                // Load errors are displayed, not rethrown, so the finally block still unfreezes
                // the form.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        [Log]
        public static void ClearLicencePlateDataTables(SIT.Form frm)
        {
            // The four licence plate tables are emptied row by row; the tables themselves stay on
            // the form.
            var lplDataTables = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (var dataTable in lplDataTables)
            {
                frm.DataSources.DataTables.Item(dataTable).Rows.Clear();
            }

        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Filters events so only forms whose FormTypeEx exactly matches the pick receipt type
            // reach the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }

        #endregion

    }
}
