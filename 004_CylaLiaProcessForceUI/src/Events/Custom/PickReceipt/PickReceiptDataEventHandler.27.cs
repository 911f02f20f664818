/*
 * Handles add, update, delete and load data events for forms of type DORBEFEN_PickReceipt by
 * moving form data through one lazily created pick receipt object. Each before-event and the
 * load-after event first cleans that shared object, then reloads it from the form, so no state
 * from an earlier event carries over. Before-events run checks and cancel the event with
 * SetBubbleEvent(false, ...) when a check fails. Serial or batch quantity mismatches also open a
 * selector on the first line managed by serial ("S") or batch ("B"). After-events pass the
 * action's success flag to the object and write its state back to the form.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the rows of the four licence plate data tables on the given form, so the form
        /// must hold data tables with all four IDs.
        /// </summary>
        public static void ClearLicencePlateDataTables(SAPbouiCOM.Form frm)
        {
            string[] tableIDs = { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (var tableID in tableIDs)
                frm.DataSources.DataTables.Item(tableID).Rows.Clear();
        }
        public PickReceiptDataEventHandler()
        {
        }

        /// <summary>
        /// Creates the document through the factory on first read, with an empty string and the
        /// PickReceipt object type. Every handler in this instance then shares that one object.
        /// Setting it to null makes the next read create a new one.
        /// </summary>
        IPickReceipt udo { get { if (_udo == null) { _udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt); } return _udo; } set { _udo = value; } }

        /// <summary>
        /// Reads the form from the application's active form rather than from businessObjectInfo,
        /// and freezes it while working. If LoadToFormBeforeAdd returns false, the add is cancelled
        /// and the object's ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                //Clear just to be sure
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException snmismatch)
            {
                SetBubbleEvent(false, snmismatch.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bmismatch)
            {
                SetBubbleEvent(false, bmismatch.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }

            }
            finally
            {
                // Unfreezing in finally keeps the form usable even when loading or validation
                // throws.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterAdd, so the object can tell whether the add really went
        /// through. The freeze and unfreeze below have nothing between them.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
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

        /// <summary>
        /// Unlike add, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // The result is checked only after the generated items and validated quantities
                // are written back with LoadToForm. As a result, the form shows them even when the
                // update is then cancelled.
                bool itemsGenerated = Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                var pickReceipt = udo as API.Documents.PickReceipt.PickReceipt;
                pickReceipt.ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(form);

                if (!itemsGenerated)
                {
                    // Cancels without passing a message when no pick items were generated.
                    base.SetBubbleEvent(false);
                    return;
                }

                string error;
                // Inventory limits are checked after item generation, so they see the generated
                // pick items.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out error))
                {
                    SetBubbleEvent(false, error);
                    return;
                }

                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException snmismatch)
            {
                SetBubbleEvent(false, snmismatch.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bmismatch)
            {
                SetBubbleEvent(false, bmismatch.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
        
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
        }

        /// <summary>
        /// After AfterUpdate, reloads the form and sets the "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);

                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                // Errors here only go to the status bar, since the update has already happened and
                // there is no event to cancel.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }


        /// <summary>
        /// Loads from the form without the second argument used by add and update, then cancels
        /// when CanDelete reports false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Rebuilds the object from the freshly loaded form and lets LoadToFormAfterLoad adjust the
        /// form. Errors are shown through the exception handler rather than cancelling anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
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
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only events whose FormTypeEx equals this exact string are handled, the same value given
        /// in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
