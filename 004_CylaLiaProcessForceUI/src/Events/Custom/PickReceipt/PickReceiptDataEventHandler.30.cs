/*
 * Handles add, update, delete and load data events for forms whose FormTypeEx is
 * "DORBEFEN_PickReceipt". The add, update and delete before-events clean a shared pick receipt
 * object, fill it from the active form and run checks. A failed check vetoes the action with
 * SetBubbleEvent(false, message). Serial or batch quantity mismatches, whether thrown directly or
 * wrapped as an inner exception, also open a selector at the first line managed by serial ("S") or
 * batch ("B"). The after-events pass ActionSuccess to the object and write its state back to the
 * form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Removes every row from the four named form data tables; the tables themselves stay
        /// defined, and a form with no rows in them is left unchanged.
        /// </summary>
        public static void ClearLicencePlateDataTables(SAPbouiCOM.Form frm)
        {
            string[] TableNames = { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };

            foreach (string tbName in TableNames)
            {
                frm.DataSources.DataTables.Item(tbName).Rows.Clear();
            }
        }

        /// <summary>
        /// Created lazily on the first get through the factory and reused by every event of this
        /// handler instance; assigning null makes the next get build a new one.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null) { _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt); }
                return _udo;
            }

            set => _udo = value;
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Freezing stops redraw while the object is loaded and written back; the finally
                // block unfreezes even when a check throws, so the form is never left frozen.
                form.Freeze(true);
                // Clean comes before LoadFromForm so values left by an earlier event on the shared
                // object do not mix with this form's data.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result vetoes the add, and the object's ErrorDescription becomes the
                // message shown.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form)) { SetBubbleEvent(false, udo.ErrorDescription); }
            }
            catch (SerialNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                // Besides vetoing, opens the selector at the first serial-managed line so the user
                // can fix the quantities.
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception e)
            {
                // Catches any other failure, including mismatches wrapped by another exception.
                // The specific catches above must stay first, because C# rejects a derived catch
                // after its base.
                SetBubbleEvent(false, e.Message);

                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException) { Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S")); }
                    if (e.InnerException is BatchNumberQuantityMissMatchException) { Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B")); }
                }
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd runs outside the try block, so an exception it throws is not caught in this
            // method.
            var form = businessObjectInfo.CurrentForm;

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

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form, true);

                // The returned flag decides whether the update may go on; false ends it below with
                // a veto and no message.
                var closeNotSubmittedImplosions = PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);

                (udo as global::CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();

                (udo as UIUDOBean).LoadToForm(form);

                // LoadToForm has already run at this point, so the form shows the generated pick
                // items even when the update is vetoed here.
                if (!closeNotSubmittedImplosions)
                {
                    SetBubbleEvent(false);
                    return;
                }

                //check inventory limits:
                string errorMessage;
                // On failure, errorMessage holds the text passed to the veto.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out errorMessage))
                {
                    SetBubbleEvent(false, errorMessage);
                    return;
                }

                // This last check runs only after the implosion and inventory checks have passed.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form)) { SetBubbleEvent(false, udo.ErrorDescription); }
            }
            catch (SerialNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException e)
            {
                SetBubbleEvent(false, e.Message);
                Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);

                if (e.InnerException != null)
                {
                    if (e.InnerException is SerialNumberQuantityMissMatchException) { Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S")); }
                    if (e.InnerException is BatchNumberQuantityMissMatchException) { Helpers.PickReceiptHelper.ShowSelector(form, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B")); }
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);
                // Sets the "Load" user data source to "1". If Item throws, the source is created
                // as a short number of size 5 and then set.
                try { form.DataSources.UserDataSources.Item("Load").Value = "1"; }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception e)
            {
                // By the after-event stage the update has already run, so errors are only shown on
                // the status bar instead of vetoing.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                // Delete is blocked when the loaded object reports it cannot be deleted, and its
                // ErrorDescription is shown.
                if (!udo.CanDelete()) { SetBubbleEvent(false, udo.ErrorDescription); }
            }
            catch (Exception e) { SetBubbleEvent(false, e.Message); }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Left empty, so loading proceeds with no checks before it.
        /// </summary>
        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // After a record loads, the object is rebuilt from the form and
                // LoadToFormAfterLoad writes derived state back. Any failure goes to
                // ExceptionHandler instead of the status bar.
                form.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e) { ExceptionHandler.DisplayException(e.Message, e); }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals compares ordinally, so only this exact, case-sensitive form type
            // routes events to this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }
    }
}
