/*
 * Handles SAP Business One form data events for "DORBEFEN_PickReceipt" forms, sending add, update,
 * delete and load through one lazily created pick receipt object that is reused across events. The
 * add, update and delete "before" handlers clear that object, refill it from the active form and
 * check it, cancelling the action with SetBubbleEvent(false, ...) when a check fails. On add and
 * update, a serial or batch quantity mismatch also opens a selector on the first line managed by
 * serial ("S") or batch ("B"). The "after" handlers pass the action's result to the object and
 * write it back to the form.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Backing field for udo; it lives as long as this handler, so its data carries over
        /// between events unless a handler calls Clean first.
        /// </summary>
        private IPickReceipt _udo;

        /// <summary>
        /// Creates the document on first read, with an empty string and the pick receipt object
        /// type; later reads return that same instance until the setter replaces it.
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
                _udo = value;
            }
        }

        
        /// <summary>
        /// Empties the rows of the four licence-plate data tables on the given form, working
        /// through them in the listed order.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
          foreach (string tableName in new[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" })
            {
                frm.DataSources.DataTables.Item(tableName).Rows.Clear();
            }
        }

        public PickReceiptDataEventHandler()
        {
            
        }
        /// <summary>
        /// Runs before the form adds a record; any failure here sets the bubble event to false,
        /// which blocks the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);

                // Clean comes before LoadFromForm so that values left from an earlier event on the
                // shared object are not mixed into this form's data.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(activeForm, true);

                // A false result from LoadToFormBeforeAdd cancels the add and shows the object's
                // ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);

                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Opens the selector on the first serial-managed line so the user can correct the
                // serial numbers there.
                PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // A mismatch exception may arrive wrapped as the inner exception; the outer
                // message is shown, and the inner type still picks which selector opens.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }

            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form from the event info, not from the active form as the before handlers
            // do.
            var activeForm = businessObjectInfo.CurrentForm;
            (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            try
            {
                activeForm.Freeze(true);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form while it works.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(activeForm, true);
                // The success flag is kept but tested only after the quantity check and
                // LoadToForm, so the generated pick items reach the form even when the update is
                // then cancelled.
                bool success = PickReceiptHelper.GeneratePickItemsForAllLines(activeForm, udo, true);
                (udo as global::CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                
                (udo as UIUDOBean).LoadToForm(activeForm);

                // Checks run in this order: failed generation cancels with no message, then
                // inventory limits cancel with their message, then LoadToFormBeforeUpdate cancels
                // with ErrorDescription.
                if (!success)
                {
                    SetBubbleEvent(false);
                }
                else if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out string errorMessage))
                {
                    SetBubbleEvent(false, errorMessage);
                }
                else
                {
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);

                    }
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                    {
                        PickReceiptHelper.ShowSelector(activeForm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the update, so errors here can no longer cancel it and are only shown on the
        /// status bar.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(activeForm);
                // Sets the "Load" user data source to "1"; if reading it throws, the catch adds it
                // as a short number of size 5 and sets it again.
                try
                {
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Loads the form with the single-argument LoadFromForm and asks the object whether the
        /// record can be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var activeForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                activeForm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(activeForm);
                // A false result from CanDelete cancels the delete and shows the object's
                // ErrorDescription.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Rebuilds the shared object from the freshly loaded form and lets it adjust the form;
        /// errors are shown through ExceptionHandler rather than stopping anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var activeForm = businessObjectInfo.CurrentForm;

            try
            {
                activeForm.Freeze(true);

                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(activeForm);
                (udo as UIUDOBean).LoadToFormAfterLoad(activeForm);

            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        /// <summary>
        /// Accepts an event only when its FormTypeEx equals the same form type that is named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }

    }
}
