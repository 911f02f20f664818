/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_PickReceipt" and routes add,
 * update, delete and load through one lazily created pick receipt document object. Each
 * before-event clears that object, fills it from the form and runs a check. If the check fails, it
 * cancels the action with SetBubbleEvent(false, ...). After-events pass the action's success flag
 * to the object and write its state back to the form. Serial or batch quantity mismatches, thrown
 * directly or as an inner exception, also open a selector on the first line managed by serials
 * ("S") or batches ("B").
 */
using System;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UDO.Enums;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Empties the rows of the four licence plate data tables on the given form, in list order.
        /// If a table lookup throws, the exception is rethrown and tables earlier in the list stay
        /// cleared.
        /// </summary>
        public static void ClearLicencePlateDataTables(Form frm)
        {

            try
            {
                string tableUid0 = "LPLHeader";//header
                string tableUid1 = "LPLItems";
                string tableUid2 = "LPLBatchNumbers"; //bns
                string tableUid3 = "LPLSerialNumbers"; //sns

                List<string> gUIds = new List<string>();
                gUIds.AddRange(new[] { tableUid0, tableUid1, tableUid2, tableUid3 });

               
                foreach (var item in gUIds)
                {
                    frm.DataSources.DataTables.Item(item).Rows.Clear();
                }


            }
            catch (Exception e)
            {

                throw;
            }
        }

        
        /// <summary>
        /// Created on first read by the factory with an empty string and the pick receipt object
        /// type, then cached. Every event handler reuses this one instance, so each handler calls
        /// Clean before loading. Assigning null makes the next read create a new instance.
        /// </summary>
        API.Documents.PickReceipt.IPickReceipt udo { get { return _udo ?? (_udo = (API.Documents.PickReceipt.IPickReceipt)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otPickReceipt)); } set => _udo = value; }

        /// <summary>
        /// Fills the document from the active form and lets LoadToFormBeforeAdd prepare it. A false
        /// result or any exception cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from businessObjectInfo.
            Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm as Form;
            try
            {
                frm.Freeze(true);
                // Clears state left in the shared document by an earlier event before it is
                // refilled from this form.
                udo.Clean();
                ((API.Core.UIUDOBean)udo).LoadFromForm(frm,true);
                // On false, the add is blocked and the document's ErrorDescription is shown as the
                // reason.
                if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(frm))
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException e)
            {
                base.SetBubbleEvent(false, e.Message);
                // The add is already cancelled here. The selector opens at the first
                // serial-managed line so the user can correct serial quantities.
                Helpers.PickReceiptHelper.ShowSelector(frm, udo,Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo,"S"));
            }
            catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException e)
            {
                base.SetBubbleEvent(false, e.Message);
                Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
            }
            catch (Exception e)
            {
                // Wrapped mismatches show the outer exception's message, but they still open the
                // serial or batch selector based on the inner exception's type.
                base.SetBubbleEvent(false, e.Message);
                if (e.InnerException != null)
                {
                    if (e.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    if (e.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                    {
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo, Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                }
            }
            finally
            {
                // Runs on every path so the form is never left frozen.
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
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
            catch (Exception exception) { throw; }
        }

        /// <summary>
        /// The order matters. The document is loaded, pick items are generated for all lines and
        /// quantities are validated. Only then is the result written back to the form and the
        /// cancel conditions are checked. Because of this, the form shows the generated items even
        /// when the update is then blocked.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm as Form;
                {

                    try
                    {
                        udo.Clean();
                        ((API.Core.UIUDOBean)udo).LoadFromForm(frm, true);
                        // A false result cancels the update with no message of its own.
                        var doGenerateLicences = Helpers.PickReceiptHelper.GeneratePickItemsForAllLines(frm, udo, true);
                        ((API.Documents.PickReceipt.PickReceipt)udo).ValidatePickedItemsQuantity();
                        ((API.Core.UIUDOBean)udo).LoadToForm(frm);

                        if (!doGenerateLicences)
                        {
                            SetBubbleEvent(false);
                            return;
                        }

                        // Checked only after items are generated, so the limits apply to the
                        // generated quantities. The errorMsg it returns becomes the cancel
                        // message.
                        if (PickReceiptEventHandler.ValidateInventoryLimits(udo, out string errorMsg) == false)
                        {
                            SetBubbleEvent(false, errorMsg);
                            return;
                        }

                        // A last hook before saving. On false, the update is cancelled with the
                        // document's ErrorDescription.
                        if (!((API.Core.UIUDOBean)udo).LoadToFormBeforeUpdate(frm))
                        { base.SetBubbleEvent(false, udo.ErrorDescription); }
                    }
                    catch (API.Documents.PickReceipt.SerialNumberQuantityMissMatchException e)
                    {
                        base.SetBubbleEvent(false, e.Message);
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo,
                            Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                    }
                    catch (API.Documents.PickReceipt.BatchNumberQuantityMissMatchException e)
                    {
                        base.SetBubbleEvent(false, e.Message);
                        Helpers.PickReceiptHelper.ShowSelector(frm, udo,
                            Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                    }
                    catch (Exception e)
                    {
                        // As in the add path, the outer message is shown and the selector is
                        // chosen by the inner exception type.
                        base.SetBubbleEvent(false, e.Message);
                        if (e.InnerException != null)
                        {
                            if (e.InnerException is API.Documents.PickReceipt.SerialNumberQuantityMissMatchException)
                            {
                                Helpers.PickReceiptHelper.ShowSelector(frm, udo,
                                    Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "S"));
                            }

                            if (e.InnerException is API.Documents.PickReceipt.BatchNumberQuantityMissMatchException)
                            {
                                Helpers.PickReceiptHelper.ShowSelector(frm, udo,
                                    Helpers.PickReceiptHelper.GetFirstLineNumManagedBy(udo, "B"));
                            }
                        }
                    }
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Reports the update result to the document, reloads the document's data into the form and
        /// sets the "Load" user data source to "1". Failures go to the status bar instead of being
        /// thrown, so the already saved update is not interrupted.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    ((API.Core.UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((API.Core.UIUDOBean)udo).LoadToForm(form);
                    // Item throws when "Load" does not exist yet. The catch then creates it as a
                    // short number of size 5 and sets the same value.
                    try { form.DataSources.UserDataSources.Item("Load").Value = "1"; }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                catch (Exception e)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception e) { throw; }

        }

        /// <summary>
        /// Loads the document from the active form and asks CanDelete. A false result or an
        /// exception cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm as Form;
            try
            {
                frm.Freeze(true);
                udo.Clean();
                ((API.Core.UIUDOBean)udo).LoadFromForm(frm);
                if (!udo.CanDelete())
                {
                    base.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Does nothing, so loading goes ahead unchanged.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception e) { throw; }


        }
        /// <summary>
        /// Refreshes the shared document from the record just loaded into the form, then lets
        /// LoadToFormAfterLoad push its values back to the form. Errors are displayed, not
        /// rethrown, so the load itself still completes.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm as Form;

                try
                {
                    form.Freeze(true);
                    udo.Clean();
                    ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                    ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
                }
                catch (Exception e)
                {
                    ExceptionHandler.DisplayException(e.Message, e, false);
                }
                finally
                {

                    form.Freeze(false);

                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_PickReceipt" exactly (ordinal and
        /// case-sensitive), which is the same form type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bool retValue = false;
                retValue = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_PickReceipt");
                return retValue;
            }
            catch (Exception e) { throw; }
        }
    }
}
