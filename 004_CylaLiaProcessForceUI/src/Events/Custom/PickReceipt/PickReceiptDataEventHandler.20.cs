/*
 * Handles add, update, delete and load data events for forms whose type is "DORBEFEN_PickReceipt".
 * Each before-event clears a shared pick-receipt document object, fills it from the form and runs
 * its checks. Any failed check calls SetBubbleEvent(false, ...) to cancel the action. For serial
 * or batch quantity mismatches, it also opens a selector at the first line managed by serial ("S")
 * or batch ("B"). After-events pass the success flag to the document and write its state back to
 * the form. A static helper empties the rows of the licence-plate data tables.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [Log]
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Removes all rows from each of the four named data tables on the given form, leaving the
        /// table definitions in place; any exception from looking up or clearing a table is
        /// rethrown unchanged to the caller.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            try
            {
                var dataTableNames = new string[] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
                foreach (var name in dataTableNames)
                {
                    frm.DataSources.DataTables.Item(name).Rows.Clear();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Created on first read through the factory with an empty first argument and the
        /// pick-receipt object type, then reused by every event on this handler instance; assigning
        /// null makes the next read create a new one.
        /// </summary>
        private API.Documents.PickReceipt.IPickReceipt udo
        {
            get
            {
                if (this._udo == null)
                {
                    this._udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfPickReceipt);
                }
                return this._udo;
            }
            set { this._udo = value; }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add-before takes the application's active form, not
                // businessObjectInfo.CurrentForm, as the source of the document data.
                SAPbouiCOM.Form form = Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // Redraw stays suspended while data moves between form and document; the
                    // finally block unfreezes on every path, including the caught exceptions
                    // below.
                    form.Freeze(true);
                    // Because the same document instance serves every event, Clean runs first so
                    // values from an earlier event do not mix into this add.
                    this.udo.Clean();

                    (this.udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                    // A false result rejects the add, and the document's ErrorDescription becomes
                    // the message shown when the event is cancelled.
                    if (!(this.udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, this.udo.ErrorDescription);
                    }
                }
                catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException e)
                {
                    this.SetBubbleEvent(false, e.Message);
                    // The add is cancelled first, then the selector opens at the first
                    // serial-managed line so the user can correct the mismatched quantities.
                    Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException e)
                {
                    this.SetBubbleEvent(false, e.Message);
                    Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                    // Mismatch exceptions that arrive wrapped inside another exception get the
                    // same selector handling as the direct catches above; an inner exception has
                    // one type, so at most one selector opens.
                    if (e.InnerException != null)
                    {
                        if (e.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        {
                            Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        }
                        if (e.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        {
                            Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                (this.udo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                try
                {
                    form.Freeze(true);
                }
                catch { throw; }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    this.udo.Clean();

                    (this.udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                    // Pick items are regenerated for every line with available-lot validation; the
                    // returned flag decides later whether the update may continue.
                    bool regenerated = PickReceiptHelper.GeneratePickItemsForAllLines(form, this.udo, validateAvailableLots: true);
                    (this.udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();

                    (this.udo as API.Core.UIUDOBean).LoadToForm(form);
                    if (!regenerated)
                    {
                        // When regeneration reports false, the update is cancelled with no
                        // message.
                        this.SetBubbleEvent(false);
                        return;
                    }
                    // Inventory limits are checked only after regeneration succeeded; the message
                    // it produces becomes the cancellation text.
                    if (!PickReceiptEventHandler.ValidateInventoryLimits(this.udo, out string errorMessage))
                    {
                        this.SetBubbleEvent(false, errorMessage);
                        return;
                    }
                    // The final gate: a false result cancels the update with the document's
                    // ErrorDescription.
                    if (!(this.udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        this.SetBubbleEvent(false, this.udo.ErrorDescription);
                    }
                }
                catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException e)
                {
                    this.SetBubbleEvent(false, e.Message);
                    Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                }
                catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException e)
                {
                    this.SetBubbleEvent(false, e.Message);
                    Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                    if (e.InnerException != null)
                    {
                        if (e.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        {
                            Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                        }
                        if (e.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        {
                            Helpers.PickReceiptHelper.ShowSelector(form, this.udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After-update uses the event's own form, since the update has already been
                // committed.
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    (this.udo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (this.udo as API.Core.UIUDOBean).LoadToForm(form);
                    try
                    {
                        // The "Load" user data source is set to "1" after every update. If looking
                        // it up throws because the form lacks it, the catch adds it as a
                        // short-number source of size 5 and then sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                catch (Exception e)
                {
                    // Failures after the update are shown only as a short error on the status bar
                    // and are not rethrown.
                    Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    this.udo.Clean();

                    (this.udo as API.Core.UIUDOBean).LoadFromForm(form);

                    // The delete is cancelled with the document's ErrorDescription whenever
                    // CanDelete returns false.
                    if (!this.udo.CanDelete())
                    {
                        this.SetBubbleEvent(false, this.udo.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // After a record loads, the document is cleared, refilled from the loaded form
                    // and then pushed back through LoadToFormAfterLoad.
                    this.udo.Clean();
                    (this.udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (this.udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception e)
                {
                    // Load errors are displayed through the shared exception handler and not
                    // rethrown, so the loaded record stays on the form.
                    CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(e.Message, e, false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_PickReceipt" are handled. Any other form type returns
            // false.
            bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
    }
}
