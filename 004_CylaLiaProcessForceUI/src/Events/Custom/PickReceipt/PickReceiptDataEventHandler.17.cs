/*
 * Handles SAP Business One data events for the "DORBEFEN_PickReceipt" form, the only form type
 * HandleEvent accepts. The add, update and delete before-events clean one shared pick receipt
 * document, load the form's contents into it and validate it. A failed validation cancels the
 * event through SetBubbleEvent(false, ...) with a message. On add and update, a serial or batch
 * quantity mismatch also opens a selector on the first line managed by serial ("S") or batch
 * ("B"). After-events pass the action outcome to the same object and write its data back to the
 * form, and Freeze(false) sits in finally blocks so an exception cannot leave the form frozen.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// The document is created through UdoFactoryClass on first read and reused for every later
        /// event; assigning null makes the next read create a new one.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                return _udo ?? (_udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otPickReceipt));
            }
            set { _udo = value; }
        }

        /// <summary>
        /// Clears the rows of the four licence plate data tables on the given form, leaving their
        /// columns in place.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {

            string[] tables = new string[]{
                "LPLHeader",
                "LPLItems",
                "LPLBatchNumbers",
                "LPLSerialNumbers"
            };

            foreach (string table in tables)
            {
                frm.DataSources.DataTables.Item(table).Rows.Clear();
            }


        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                // Clean drops state left on the shared object by an earlier event before the form
                // is loaded into it.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and shows the document's ErrorDescription to the
                // user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // The event is cancelled first, then the selector opens on the first
                // serial-managed line so the user can correct the numbers.
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

                // A mismatch wrapped in another exception is found through InnerException and
                // opens the same selector as a direct throw; only one level of wrapping is
                // checked.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));

                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }


            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add and delete, this handler does not freeze the form while it works.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            string msg;
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // The result is not checked until after ValidatePickedItemsQuantity and LoadToForm
                // have run, so the generated pick items reach the form even when the update is
                // then cancelled.
                bool result = PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();

                (udo as UIUDOBean).LoadToForm(form);

                if (!result)
                {
                    SetBubbleEvent(false);
                    return;
                }

                // Inventory limits are checked only after pick items were generated; msg carries
                // the reason shown when the update is cancelled.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(this.udo, out msg))
                {
                    SetBubbleEvent(false, msg);
                    return;

                }

                // A false result cancels the update and shows the document's ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);

                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));

                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet, so the catch
                // creates it as a short number of size 5 and then sets it to "1".
                try { form.DataSources.UserDataSources.Item("Load").Value = "1"; }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }

            }
            catch (Exception ex)
            {
                // The update has already happened, so an error here goes to the status bar instead
                // of cancelling anything.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether deletion may go ahead; false cancels it with the
                // document's ErrorDescription.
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // After a record loads, the document is rebuilt from the form and
                // LoadToFormAfterLoad writes its derived data back to the form.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // Load errors are only displayed, because a completed load cannot be cancelled.
                ExceptionHandler.DisplayException(ex.Message, ex);
            }
            finally { form.Freeze(false); }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals compares ordinally and is case-sensitive, so only this exact form type
            // is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
