/*
 * Keeps a Pick Receipt business object in step with the Pick Receipt form across SAP Business One
 * add, update, delete and load data events. Each handler first calls Clean on the shared udo
 * object and then copies the form into it with LoadFromForm. The "before" handlers run preparation
 * or checks and cancel the event through SetBubbleEvent(false, message) when one fails. The
 * "after" handlers pass the event's success flag on to the object and write results back to the
 * form. A serial or batch quantity mismatch, whether thrown directly or wrapped as an inner
 * exception, opens a selector positioned on the first line managed by serial ("S") or batch ("B").
 */
using CylaLia.ProcessForce.API.Core.Factory;
using System;

using SAPbouiCOM;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {

        /// <summary>
        /// Empties the rows of four data tables on the form; Rows.Clear removes only rows, so the
        /// tables and their columns stay on the form for reuse.
        /// </summary>
        public static void ClearLicencePlateDataTables(SAPbouiCOM.Form frm)
        {
            foreach (String datasourceName in (new[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" }))
            {
                frm.DataSources.DataTables.Item(datasourceName).Rows.Clear();
            }
        }

        /// <summary>
        /// One Pick Receipt object per handler instance, shared by every event handler below, which
        /// is why each handler calls Clean before reloading it from the form.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                // Created on first access with an empty string and the PickReceipt object type,
                // then reused; the setter can replace it, and setting null makes the next read
                // create a new one.
                if (_udo == null)
                {
                    _udo = (IPickReceipt)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PickReceipt);
                }

                return _udo;
            }
            set => _udo = value;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the active form rather than businessObjectInfo.CurrentForm, unlike the "after"
            // handlers.
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // variables - > udo
                udo.Clean();
                ((API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                // A false result means the object rejected the add; its ErrorDescription becomes
                // the message shown when the add is cancelled.
                if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Opens the serial number selector on the first serial-managed line so the user
                // can correct the quantities before adding again.
                Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // A mismatch may arrive wrapped inside another exception; the event is already
                // cancelled above, and these checks only decide which selector, if any, to open.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }

            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd receives ActionSuccess, so it also runs when the add failed and can react
            // to either outcome.
            Form form = (Form)businessObjectInfo.CurrentForm;
            //post actions
            ((API.Core.UIUDOBean)udo).AfterAdd(businessObjectInfo.ActionSuccess);

            try
            {
                form.Freeze(true);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                ((API.Core.UIUDOBean)udo).LoadFromForm(form, true);

                // Order matters here: items are generated and quantities validated (which can
                // throw the mismatch exceptions below), and the result is written back to the form
                // before any cancel decision. The form therefore shows generated items even when
                // the update is then cancelled.
                bool GeneratePickItemsForAllLinesResult = Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                ((API.Documents.PickReceipt.PickReceipt)udo).ValidatePickedItemsQuantity();
                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                if (!(GeneratePickItemsForAllLinesResult))
                {
                    // Cancels without a message of its own.
                    SetBubbleEvent(false);
                }
                else if (PickReceiptEventHandler.ValidateInventoryLimits(udo, out string errorDescription) == false)
                {
                    SetBubbleEvent(false, errorDescription);
                }
                else if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // Unlike add, this handler never freezes the form, so no finally block is needed.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = (Form)businessObjectInfo.CurrentForm;
            try
            {
                //post actions
                ((API.Core.UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);

                ((API.Core.UIUDOBean)udo).LoadToForm(form);
                try
                {
                    // Sets the "Load" user data source to "1" after every update, whether or not
                    // it succeeded.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // Reading a data source that is not on the form throws, so the catch creates
                    // it as a short number of size 5 and then sets it.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                // An "after" event can no longer be cancelled, so errors only appear briefly on
                // the status bar.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                // variables - > udo
                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                // The object decides whether deletion is allowed; if not, its ErrorDescription is
                // shown and the delete is cancelled.
                if (!(udo).CanDelete())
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
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done before a load; the object is refreshed only after the load, once the
        /// form holds the loaded record.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = (Form)businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // variables - > udo
                udo.Clean();
                ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user; the load itself has already happened, so it is not
                // cancelled.
                Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_PickReceipt reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
            => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
    }
}
