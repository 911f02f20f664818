/*
 * Handles the SAPbouiCOM data events of the Pick Receipt form. Each event first empties one shared
 * pick receipt object and fills it from the form. The "before" handlers check that object and
 * cancel the event through SetBubbleEvent(false, message) when a check fails. The "after" handlers
 * tell the object whether the action succeeded and write its state back to the form. When serial
 * or batch quantities do not match, the handlers also open a selector at the first affected line.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.PickReceipt;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    /// <summary>
    /// The form type in this attribute is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        #region Variables
        /// <summary>
        /// Holds one document object that every data event of this handler reuses. Each event calls
        /// Clean() before loading, so no values carry over from an earlier event.
        /// </summary>
        dynamic _udo = null;
        #endregion

        #region Methods
        /// <summary>
        /// Empties the rows of the four data tables named below, looking each one up on the form by
        /// its name.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {
            /*clear LPL related datatables*/
            string[] UDT = { "LPLHeader", "LPLItems", "LPLBatchNumbers", "LPLSerialNumbers" };
            foreach (string udt in UDT)
                frm.DataSources.DataTables.Item(udt).Rows.Clear();
        }
        /// <summary>
        /// Created on the first read through the factory, with an empty first argument and the
        /// PickReceipt object type; later reads return that same instance. Setting it to null makes
        /// the next read create a new one.
        /// </summary>
        private IPickReceipt udo
        {
            get
            {
                if (_udo == null)
                    _udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt);
                return _udo;
            }
            set
            {
                _udo = value;
            }
        }
        #endregion

        #region DataEvents

        /// <summary>
        /// Freezes the form, loads it into the object with the flag true, then calls
        /// LoadToFormBeforeAdd. If that returns false, the add is cancelled and ErrorDescription is
        /// shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException sNMissEx)
            {
                SetBubbleEvent(false, sNMissEx.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bNMissEx)
            {
                SetBubbleEvent(false, bNMissEx.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                // Any other exception cancels the add with its message. If it wraps a serial or
                // batch mismatch, the matching selector opens, just as in the typed catches above.
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));

                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }

            }
            finally
            {
                // Runs on every path, so the form never stays frozen after an error.
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterAdd so the object can react to a failed add as well as a
        /// successful one. The freeze block around it has no work between its two calls.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            try
            {
                frm.Freeze(true);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Unlike add, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm, true);

                // Pick items are generated and their quantities validated. The result is then
                // written to the form before generateResult is checked, so the form shows the
                // generated lines even when the update is cancelled.
                var generateResult = PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                (udo as API.Documents.PickReceipt.PickReceipt).ValidatePickedItemsQuantity();
                (udo as UIUDOBean).LoadToForm(frm);
                if (!generateResult)
                {
                    // Cancels the update without a message.
                    SetBubbleEvent(false);
                    return;
                }

                string ErrorMessage;
                // An inventory-limit failure cancels the update and shows the text returned
                // through the out parameter.
                if (!PickReceiptEventHandler.ValidateInventoryLimits(udo, out ErrorMessage))
                {
                    SetBubbleEvent(false, ErrorMessage);
                    return;
                }
                // Runs only after both checks above have passed.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (SerialNumberQuantityMissMatchException sNMissEx)
            {
                SetBubbleEvent(false, sNMissEx.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
            }
            catch (BatchNumberQuantityMissMatchException bNMissEx)
            {
                SetBubbleEvent(false, bNMissEx.Message);
                PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException != null)
                {
                    if (ex.InnerException is SerialNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));

                    if (ex.InnerException is BatchNumberQuantityMissMatchException)
                        PickReceiptHelper.ShowSelector(frm, udo, PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                }
            }

        }

        /// <summary>
        /// Errors here go to the status bar instead of cancelling anything, because the update has
        /// already run.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(frm);
                try
                {
                    // If reading the "Load" user data source throws, the source is created as a
                    // short number of size 5 and then set to "1".
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }

            }
            catch (Exception Ex)
            {

                ConnectionHolder.Application.StatusBar.SetText(Ex.Message, BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }

        }

        /// <summary>
        /// Loads the form without the extra flag used by add and update. If CanDelete returns
        /// false, the delete is cancelled with ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                (udo as UIUDOBean).LoadFromForm(frm);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Does nothing before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Refreshes the object from the form that was just loaded, then lets LoadToFormAfterLoad
        /// update the form. Errors are displayed but do not cancel anything.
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
                CylaLia.Core.Exceptions.ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                frm.Freeze(false);
            }
        }


        /// <summary>
        /// Returns true only when FormTypeEx exactly matches this form type, using an ordinal,
        /// case-sensitive string comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");

        }


        #endregion
    }
}
