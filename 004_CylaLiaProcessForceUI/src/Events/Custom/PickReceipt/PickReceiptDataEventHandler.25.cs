/*
 * Handles SAP Business One form data events for the pick receipt form. Before add, update and
 * delete, it rebuilds a pick receipt document object from the form, validates it and cancels the
 * event through SetBubbleEvent when a check fails. After add, update and load, it passes results
 * back to the form. All handlers share one lazily created document object, and the after-add and
 * after-update handlers rely on the state the matching before-handler loaded into it. Serial or
 * batch quantity mismatches, whether thrown directly or wrapped one level deep, open a selector on
 * the first line managed that way.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UserForm.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.Documents.OWOR;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Extension;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the four licence plate data tables on the given form, looking each one up by
        /// name, so all four are expected to exist on that form.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            string[] LPLTables = new string[4] { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (string str in LPLTables)
                frm.DataSources.DataTables.Item(str).Rows.Clear();
        }
        /// <summary>
        /// Creates the pick receipt document through the factory on first access and keeps it in
        /// _udo, so every handler of this instance works on the same object; setting it to null
        /// makes the next access create a fresh one.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                    _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPickReceipt);
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the active form rather than businessObjectInfo.CurrentForm, so the pick receipt
            // form is assumed to be the active one when the add starts.
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // Clean runs before LoadFromForm so values left on the shared object by an earlier
                // event don't mix with the current form data.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                // A false result cancels the add and shows the document's own error description.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Cancels the add, then opens the selector on the first serial-managed line so the
                // user can correct the serial numbers.
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.S.ToString()));
            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.B.ToString()));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // Mismatch exceptions can arrive wrapped; only the direct inner exception is
                // checked to decide which selector opens.
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.S.ToString()));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.B.ToString()));
                }
            }
            finally
            {
                if (frm != null)
                    frm.Freeze(false);
            }
        }

        /// <summary>
        /// Reports the add result to the document object prepared in OnFormDataAddBefore, so that
        /// handler must have run first for the same add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            try
            {
                frm.Freeze(true);
            }
            finally
            {
                if (frm != null)
                    frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Steps run in a fixed order: reload from the form, generate picked items for all
                // lines, validate picked quantities, and write back to the form. LoadToForm runs
                // before res is checked, so generated items appear on the form even when the
                // update is cancelled.
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                var res = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(frm);
                if (!res)
                {
                    // Cancels the update without supplying a message of its own.
                    SetBubbleEvent(false);
                    return;
                }
                // When the inventory limits check fails, error_description carries the text shown
                // to the user.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out string error_description))
                {
                    SetBubbleEvent(false, error_description);
                    return;
                }
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);

            }
            catch (SerialNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.S.ToString()));

            }
            catch (BatchNumberQuantityMissMatchException ex)
            {
                SetBubbleEvent(false, ex.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.B.ToString()));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {

                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.S.ToString()));
                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, ManagedBy.B.ToString()));
                }
            }

        }

        /// <summary>
        /// Unlike the other handlers, this one doesn't freeze the form, and errors only reach the
        /// status bar because the update has already been carried out.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);

                try
                {
                    // Sets the "Load" user data source to "1". If that throws, the source is added
                    // as a short number of length 5 and set again; a second failure falls through
                    // to the outer catch.
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Loads without the true flag passed in the add and update handlers, then asks the
            // document whether deletion is allowed.
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                // A false result cancels the deletion and shows the document's error description.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                if (frm != null)
                    frm.Freeze(false);
            }
        }

        /// <summary>
        /// Loading proceeds with no checks before the data is read.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and lets it adjust the form. Errors
        /// are only displayed here and don't stop the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                (udo as UIUDOBean).LoadToFormAfterLoad(frm);
            }
            catch (Exception ex)
            {
                ExceptionHandler.DisplayException(ex.Message, ex);
            }
            finally
            {
                if (frm != null)
                    frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_PickReceipt are handled, matching the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
        }


    }
}
