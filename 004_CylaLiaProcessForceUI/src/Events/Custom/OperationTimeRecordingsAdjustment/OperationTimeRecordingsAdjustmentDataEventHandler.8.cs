/*
 * Handles data events for the operation time recording adjustment form by passing each add,
 * update, delete and load through an adjustment document built by UdoFactoryClass. Each handler
 * freezes the form, copies the form's values into a new document with LoadFromForm, runs one check
 * or step on it, and unfreezes the form in finally. Before-events cancel the action by setting the
 * bubble flag to false with the document's error text or the exception message. After a successful
 * update pass, the document writes its state back to the form and flags the form's "Load" user
 * data source.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.SharedData.StandardSettings;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Custom.PSDFormEvents;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        #region Constructors

        public OperationTimeRecordingsAdjustmentDataEventHandler() { }

        #endregion

        #region Data Events

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Adding is always rejected, with no message, so documents of this type cannot be
            // created through this form.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var receivingForm = businessObjectInfo.CurrentForm;
            try
            {
                receivingForm.Freeze(true);

                // A new document is built for every event, so no state carries over between
                // events.
                IOperationTimeRecordingAdjustment oPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecordingAdjustment);
                oPlan.LoadFromForm(receivingForm);
                // A false result cancels the update and shows the document's ErrorDescription;
                // only a true result lets the update go on.
                if (!oPlan.LoadToFormBeforeUpdate(receivingForm))
                {
                    base.SetBubbleEvent(false, oPlan.ErrorDescription);
                    return;
                }
                base.SetBubbleEvent(true);
            }
            catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); return; }
            finally
            {
                // This runs even on the early return or an exception, so the form is never left
                // frozen.
                receivingForm.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application rather than taken from
            // CurrentForm.
            var receivingForm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                receivingForm.Freeze(true);
                // There is no catch here, so an exception from AfterUpdate or LoadToForm reaches
                // the caller after the form is unfrozen.
                IOperationTimeRecordingAdjustment oPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                oPlan.LoadFromForm(receivingForm);
                // ActionSuccess tells the document whether the update actually saved.
                oPlan.AfterUpdate(businessObjectInfo.ActionSuccess);
                oPlan.LoadToForm(receivingForm);
                // Item throws while the "Load" source does not exist yet, so the catch creates it
                // as a short number of size 5 and then sets it.
                try { receivingForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
                catch { receivingForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); receivingForm.DataSources.UserDataSources.Item("Load").Value = "1"; }

            }
            finally
            {
                receivingForm.Freeze(false);
            }

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var receivingForm = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a failure here does not cancel the
            // deletion with a message.
            IOperationTimeRecordingAdjustment oPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                receivingForm.Freeze(true);
                oPlan.LoadFromForm(receivingForm);
                // If CanDelete returns true, the bubble flag is left as it was and the deletion
                // goes on.
                if (!oPlan.CanDelete())
                {
                    base.SetBubbleEvent(false, oPlan.ErrorDescription); return;
                }

            }
            catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); return; }
            finally
            {
                receivingForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var receivingForm = businessObjectInfo.CurrentForm;
            try
            {
                receivingForm.Freeze(true);
                IOperationTimeRecordingAdjustment oPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecordingAdjustment);
                oPlan.LoadFromForm(receivingForm);
                // Reading the loaded record and writing it straight back lets the document refresh
                // the form with its own view of the data.
                oPlan.LoadToForm(receivingForm);
            }
            catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); return; }
            finally
            {
                receivingForm.Freeze(false);
            }

        }

        #endregion

        #region Event Handler
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to forms of type "DORBEFEN_OperTRecAdj", matching the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }

        #endregion
    }
}
