/*
 * Handles the SAP Business One data events of Pick Order forms, whose form type
 * "DORBEFEN_PickOrder" is checked by HandleEvent. Before an add or update, a fresh pick order
 * document is built, filled from the form and validated, and SetBubbleEvent(false, ...) cancels
 * the action on failure. A serial or batch quantity mismatch, thrown directly or wrapped as an
 * inner exception, also opens a selector on the first line managed by "S" or "B". The after-add
 * and after-update handlers reuse the tempUdo set by the matching before handler, so they depend
 * on it having run first for the same form. Each handler freezes the form while it works and
 * unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderDataEventHandler : ApplicationDataEvent
    {
        public PickOrderDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Called before user adds a Pick Order
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing during the load and validation; the
                // finally block unfreezes it on every path, including the early return below.
                form.Freeze(true);
                // Each add builds a new document with an empty key and stores it in tempUdo, which
                // OnFormDataAddAfter later reads.
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PickOrder) as IPickOrder;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add, with the message taken from udo's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ((ProcessForce.API.Core.IUDOBean)udo).ErrorDescription);
                    return;
                }
            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException sex)
            {
                // These specific catches must stay above catch (Exception), because C# rejects a
                // catch clause that follows a more general one.
                SetBubbleEvent(false, sex.Message);
                // The add is already cancelled, so the selector lets the user fix the serial
                // numbers starting at the first serial-managed line.
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException bex)
            {
                SetBubbleEvent(false, bex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // A mismatch that arrives wrapped in another exception opens the same selector as
                // a direct one.
                if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Called after Pick Order is added
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // AfterAdd is told whether the add succeeded and acts on the document that
                // OnFormDataAddBefore stored in tempUdo.
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // As with add, a new document replaces tempUdo so that OnFormDataUpdateAfter works
                // on the data that was validated here.
                tempUdo = (IPickOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PickOrder);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // Unlike the add path, the bubble flag is set in both branches, and a failed check
                // carries no message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form)) SetBubbleEvent(false);
                else SetBubbleEvent(true);
            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException sex)
            {
                SetBubbleEvent(false, sex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
            }
            catch (CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException bex)
            {
                SetBubbleEvent(false, bex.Message);
                PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.SerialNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "S"));
                if (ex.InnerException is CylaLia.ProcessForce.API.Documents.PickReceipt.BatchNumberQuantityMissMatchException) PickOrderHelper.ShowSelector(form, tempUdo, PickOrderHelper.GetFirstLineNumManagedBy(tempUdo, "B"));
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // AfterUpdate runs before LoadToForm, so the form shows the document as it stands
                // after the update handling.
                form.Freeze(true);
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Sets the user data source "Load" to "1". If the form has no such source,
                    // Item throws; the catch then adds it as a short number of size 5 and sets it.
                    // The bare catch handles any error from Item in the same way.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form instead of businessObjectInfo.CurrentForm.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // This call is outside the try, so a factory failure propagates without cancelling the
            // delete.
            tempUdo = (IPickOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // The permission check and its error text come from udo, not from the tempUdo
                // loaded just above.
                if (!((ProcessForce.API.Core.IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, ((ProcessForce.API.Core.IUDOBean)udo).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any exception during the check cancels the delete.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is done before a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            // Created outside the try, so a factory failure escapes the catch below.
            tempUdo = (IPickOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._PickOrder);
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // After a load, the pick quantity is made read-only.
                PickOrderHelper.SetPickQtyEditable(form, false);
            }
            catch (Exception ex)
            {
                // Errors are only displayed; the handler never calls SetBubbleEvent, and the
                // loaded data stays on the form.
                ExceptionHandler.DisplayException(ex.Message, ex, false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true if the event is for current business object.
        /// </summary>
        /// <param name="businessObjectInfo">Business Object</param>
        /// <returns>True if business object is handled in this Event Handler</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the form type named in the EnableEvent attribute, so other forms' data
            // events are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PickOrder";
        }
    }
}
