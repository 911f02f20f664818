/*
 * Handles SAP Business One data events (add, update, delete, load) for the pick receipt form,
 * passing each through one lazily created pick receipt document object. The before-add,
 * before-update and before-delete handlers clean that object, reload it from the active form and
 * run its checks. A failed check cancels the event through SetBubbleEvent with an error message,
 * and a serial or batch quantity mismatch also opens a selector on the first line managed that
 * way. After an add or update, the object is told whether the action succeeded. After a load, it
 * is rebuilt from the form and its data written back.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    /// <summary>
    /// Handles data events of the pick receipt form; HandleEvent limits it to the
    /// "DORBEFEN_PickReceipt" form type.
    /// </summary>
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the rows of the four licence plate data tables on the given form and assumes the
        /// form defines every one of them. It is static, so callers need no handler instance.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            foreach (String TableName in new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" })
            {
                frm.DataSources.DataTables.Item(TableName).Rows.Clear();
            }
        }

        /// <summary>
        /// Backing field shared by every event method. It keeps its state between events until
        /// Clean is called.
        /// </summary>
        private IPickReceipt _udo;

        /// <summary>
        /// The document is created on first read from an empty string and the pick receipt object
        /// type, and the setter can replace it.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the active form instead of businessObjectInfo.CurrentForm, so it assumes the
            // pick receipt form has focus when the add starts.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while data moves between form and document, and the
                // finally block always unfreezes, even after an error.
                form.Freeze(true);
                // Clean drops state left from an earlier event before the document reloads from
                // the form.
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form,true);
                // A false result rejects the add, and the document's ErrorDescription becomes the
                // message shown with the cancelled event.
                if (!(this.udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, this.udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // "S" selects the first line managed by serial numbers, so the user can fix the
                // serial assignment that caused the mismatch.
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo,"S"));
            }
            catch(BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // Any other error cancels the add. A mismatch exception wrapped as the inner
                // exception still opens the matching selector.
                SetBubbleEvent(false, ex.Message);
                if(ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Calls AfterAdd without Clean or LoadFromForm, so it relies on the document still holding
        /// the data loaded in OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            (this.udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form,true);
                // Validation and LoadToForm run before the generated flag is checked, so the form
                // shows the generated pick lines even when the update is then cancelled.
                bool generated = PickReceiptHelper.GeneratePickItemsForAllLines(form, this.udo, true);
                (this.udo as global::CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (this.udo as UIUDOBean).LoadToForm(form);
                // Generation failure cancels the update with no message text.
                if (!generated)
                    base.SetBubbleEvent(false);
                else
                {
                    // Inventory limits are checked only after generation succeeds. The returned
                    // errorMessage becomes the reason for the cancelled update.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out string errorMessage))
                    {
                        base.SetBubbleEvent(false, errorMessage);
                    }
                    else
                    {
                        if (!(this.udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                            SetBubbleEvent(false, this.udo.ErrorDescription);
                    }
                }
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if(ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, this.udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Errors here cannot cancel anything, because SAP has already performed the update.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                (this.udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.udo as UIUDOBean).LoadToForm(form);
                // Sets the "Load" user data source to "1". If Item throws because the source is
                // missing, the catch creates it as a short number of size 5 and sets it.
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
            catch(Exception ex)
            {
                // Errors appear as a short status bar error message.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // Unlike add and update, LoadFromForm is called here without the extra true
                // argument.
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form);
                // CanDelete returning false cancels the delete with the document's
                // ErrorDescription.
                if (!this.udo.CanDelete())
                {
                    base.SetBubbleEvent(false, this.udo.ErrorDescription);
                }

            }
            catch(Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done before a record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After SAP loads a record, the document is rebuilt from the form and LoadToFormAfterLoad
        /// pushes its derived data back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form);
                (this.udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // Errors go to ExceptionHandler instead of cancelling anything, because the load
                // has already happened.
                ExceptionHandler.DisplayException(ex.Message, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact string match on the form type, so events from every other form are ignored.
            var handle = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
            return handle;
        }
    }
}
