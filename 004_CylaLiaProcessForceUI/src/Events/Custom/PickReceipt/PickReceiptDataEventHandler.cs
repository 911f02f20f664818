/*
 * Keeps a pick receipt document object in step with its SAP Business One form around add, update,
 * delete and load events, for forms of type DORBEFEN_PickReceipt only. One lazily created document
 * object serves every event this handler gets. So each handler first clears it with Clean and then
 * refills it from the form before using it. Before add or update, the object is validated and
 * written back to the form. A serial or batch quantity mismatch cancels the action and opens a
 * selector on the first affected line. After an event, the object's post-action hooks run and the
 * form is refreshed.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Interfaces.Repository;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.Custom.PickReceipt.PickReceiptEventHandler;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the four licence plate data tables on the given form by clearing their rows, so
        /// the tables can be filled again from scratch.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] dataTablesToClear = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers","LPLSerialNumbers"};
            foreach (string tableName in dataTablesToClear)
            {
                frm.DataSources.DataTables.Item(tableName).Rows.Clear();
            }
        }
        /// <summary>
        /// Created on first access with an empty string and the receipt-from-production object
        /// type, then kept for the life of this handler. State from one event is still there in the
        /// next, which is why each handler calls Clean before LoadFromForm.
        /// </summary>
        private IPickReceipt udo { get { if (_udo == null) _udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oFormReceiptFromProduction); return _udo; } set { _udo = value; } }

        /// <summary>
        /// Passing false to SetBubbleEvent stops the add in the SAP UI API, so every failure path
        /// here blocks the document from being saved.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form actForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The form is frozen while it is read and rewritten so it does not redraw partway.
                // The finally block unfreezes it even when an exception is thrown.
                actForm.Freeze(true);
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(actForm, true);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(actForm))
                {
                    SetBubbleEvent(false, ((UIUDOBean)udo).ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // The selector opens on the first line whose item is managed by "S", using the
                // document state that raised the mismatch, so the user can correct the serial
                // quantities.
                PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // A mismatch can also arrive wrapped as the inner exception of another error.
                // These checks send it to the same selector as the direct catch blocks above.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
            }
            finally
            {
                actForm.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the event info rather than the active form, because after the
            // add another form may be active. AfterAdd gets ActionSuccess so it can tell a saved
            // add from a failed one.
            Form actForm = businessObjectInfo.CurrentForm;
            ((UIUDOBean)udo).AfterAdd(businessObjectInfo.ActionSuccess);
            try
            {
                actForm.Freeze(true);
            }
            finally
            {
                actForm.Freeze(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form actForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {

                // Unlike add and delete, this path does not freeze the form.
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(actForm, true);
                // The call is given true and creates pick items for every line. Its result is only
                // checked after the quantities are validated and the form is refreshed, so the
                // user sees the generated items even when the update is then cancelled without a
                // message.
                bool generated = PickReceiptHelper.GeneratePickItemsForAllLines(actForm, udo,true);

                ((API.Documents.PickReceipt.PickReceipt)udo).ValidatePickedItemsQuantity();
                ((UIUDOBean)udo).LoadToForm(actForm);
                if (!generated)
                {
                    SetBubbleEvent(false);
                    return;
                }
                // ValidateInventoryLimits comes from the statically imported
                // PickReceiptEventHandler. When it fails, its message is what the user sees.
                if(!ValidateInventoryLimits(udo, out var message))
                {
                    SetBubbleEvent(false, message);
                    return;
                }
                // This runs last, so any failure from generation, quantity validation or the
                // inventory limit check returns before it.
                if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(actForm))
                {
                    SetBubbleEvent(false, ((UIUDOBean)udo).ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                    if(ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                {
                        PickReceiptHelper.ShowSelector(actForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form actForm = businessObjectInfo.CurrentForm;
            try
            {
                ((UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)udo).LoadToForm(actForm);
                
                // If the user data source "Load" does not exist yet, Item throws. The catch then
                // adds it as a short number of length 5 and sets it to "1", so either way the form
                // ends with Load set to 1.
                try
                {
                    actForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    actForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    actForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }

            }
            catch(Exception ex)
            {
                // After the update has happened there is nothing left to cancel, so errors only
                // show on the status bar.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form actForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                actForm.Freeze(true);

                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(actForm);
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
                actForm.Freeze(false);
            }

        }
        /// <summary>
        /// Nothing is done before a load, and the load is never blocked.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form actForm = businessObjectInfo.CurrentForm;
            try
            {
                actForm.Freeze(true);
                udo.Clean();
                ((UIUDOBean)udo).LoadFromForm(actForm);
                ((UIUDOBean)udo).LoadToFormAfterLoad(actForm);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                actForm.Freeze(false);
            }
        }

        /// <summary>
        /// string.Equals is an ordinal, case-sensitive comparison, so the form type must match
        /// exactly.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_PickReceipt" are handled by this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
