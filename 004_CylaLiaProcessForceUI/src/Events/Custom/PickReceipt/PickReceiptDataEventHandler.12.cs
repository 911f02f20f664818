/*
 * Handles SAP Business One data events for the DORBEFEN_PickReceipt form. Before an add, update or
 * delete, it refills one shared pick receipt document object from the active form and runs its
 * checks. When a check fails, it cancels the event through SetBubbleEvent(false, ...). After an
 * add, update or load, it passes the result back to the document and writes the document's state
 * into the form. A serial or batch quantity mismatch, whether thrown directly or as an inner
 * exception, cancels the event and opens a selector on the first line managed by serial ("S") or
 * batch ("B").
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics.Formatters;
using CylaLia.Core.UI.Tasks;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.UIEventOrigin;
using SAPbouiCOM;
using CylaLia.Core.UI.Connection;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{

    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Created on first read through the factory, with an empty string and the PickReceipt
        /// object type, then reused by every handler. The before-handlers and the load handler call
        /// Clean before LoadFromForm so data from an earlier event does not carry over.
        /// </summary>
        [Log(AttributeExclude = true)]
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                    _udo = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PickReceipt);
                return _udo;
            }
            set { _udo = value; }
        }

        /// <summary>
        /// LoadFromForm reads the active form into the document. When LoadToFormBeforeAdd returns
        /// false, the add is cancelled with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form, true);
                if (!(this.udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);

            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // After cancelling, the serial selector opens at the line number returned by
                // GetFirstLineNumManagedBy for "S", so the user can correct the quantities that
                // failed.
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException batchEx)
            {
                SetBubbleEvent(false, batchEx.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // A mismatch wrapped inside another exception still opens the matching selector.
                // The two inner-exception checks are independent, and the outer message is what
                // the user sees.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }
            finally
            {
                // Runs on success, on cancel and on any caught exception, so the form is always
                // unfrozen.
                form.Freeze(false);
            }

        }

        /// <summary>
        /// Reports the outcome of the add to the document through AfterAdd with ActionSuccess. It
        /// reads the form from the event info, not from the active form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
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

        /// <summary>
        /// The order matters. Pick items are generated for all lines, then picked quantities are
        /// validated, and this validation may throw the mismatch exceptions handled below. The
        /// document is written back to the form before the grid result is checked, so the generated
        /// items reach the form even when the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form, true);
                var editableGridPopulateSuccess = PickReceiptHelper.GeneratePickItemsForAllLines(form, udo, true);
                 (this.udo as CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (this.udo as UIUDOBean).LoadToForm(form);
                if (!editableGridPopulateSuccess)
                {
                    // When the editable grid could not be populated, the update is cancelled
                    // without a message.
                    SetBubbleEvent(false);
                    return;
                }
                string error;
                // This check runs only after pick items exist. A false result cancels the update
                // with the text returned in error.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out error))
                {
                    SetBubbleEvent(false, error);
                    return;
                }

                // This is the last check. It runs only when the grid and the inventory limits both
                // passed.
                if (!(this.udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
        
            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException batchEx)
            {
                SetBubbleEvent(false, batchEx.Message);
                PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(form, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }

        }

        /// <summary>
        /// Passes ActionSuccess to AfterUpdate and reloads the form from the document. Any
        /// exception is only shown on the status bar, because nothing is cancelled here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (this.udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.udo as UIUDOBean).LoadToForm(form);
                // Sets the "Load" user data source to "1". If Item throws, the source is assumed
                // to be missing: it is created as a short number of size 5 and then set.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Calls LoadFromForm with no second argument, unlike add and update. When CanDelete
        /// returns false, the delete is cancelled with ErrorDescription. Any exception also cancels
        /// it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form);
                if (!this.udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);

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
        /// Nothing is done before a load, so the load always proceeds.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        /// <summary>
        /// Refills the document from the freshly loaded form and lets LoadToFormAfterLoad adjust
        /// the form. Errors go to ExceptionHandler and do not cancel anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                this.udo.Clean();
                (this.udo as UIUDOBean).LoadFromForm(form);
                (this.udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.DisplayException(ex.Message, ex, false);
               
            }
            finally
            {
                form.Freeze(false);
            }
         }

        /// <summary>
        /// string.Equals without a comparison argument is ordinal and case-sensitive, so
        /// "dorbefen_pickreceipt" would not match.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_PickReceipt form type is handled here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }      

        /// <summary>
        /// Removes the rows of four licence plate data tables on the given form: header, items,
        /// batch numbers and serial numbers. The tables are fetched by name in list order.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            var dataTableNames = new List<string>() { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (var dataTableName in dataTableNames)
            {
                // Rows.Clear empties each table's rows and leaves the table itself in place.
                frm.DataSources.DataTables.Item(dataTableName).Rows.Clear();
            }
         }
       
    }
}
