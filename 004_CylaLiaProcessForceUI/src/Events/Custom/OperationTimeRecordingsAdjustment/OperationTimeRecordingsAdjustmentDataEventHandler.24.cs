/*
 * Handles SAP Business One data events for the operation time recording adjustment form. Each
 * handler asks the factory for a new adjustment document and fills it from the form. The
 * before-update and before-delete handlers check it and cancel the event with a message when
 * checks fail. The after-update and after-load handlers write the document's state back to the
 * form. The form stays frozen during this work and is unfrozen in a finally block.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adding is always refused here: bubbling is switched off with no message, whatever
            // the form holds.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecordingAdjustment controller = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecordingAdjustment);
                (controller as UIUDOBean).LoadFromForm(form);
                // A false result cancels the update and shows the document's ErrorDescription; a
                // true result lets it go ahead.
                if (!(controller as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, controller.ErrorDescription);
                }
                else
                    this.SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                // Any exception from loading or checking also cancels the update, showing the
                // exception message.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or
                // checking throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler finds the form through the application's Forms collection by FormUID
            // instead of using CurrentForm.
            var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // AfterUpdate receives ActionSuccess, so the document learns whether the update
                // worked before its state is loaded back into the form.
                var controller = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (controller as UDOBean).LoadFromForm(form);
                (controller as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (controller as UIUDOBean).LoadToForm(form);
                // Marks the form by setting the "Load" user data source to "1". If Item throws,
                // the catch adds the source as a short number of size 5 and then sets it. There is
                // no outer catch, so other exceptions propagate after the form is unfrozen.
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
            finally
            {
                form.Freeze(false);
            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // The document is created before the try block, so a factory exception here is not
            // caught and is not reported through SetBubbleEvent.
            IOperationTimeRecordingAdjustment controller = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecordingAdjustment);

            try
            {
                form.Freeze(true);
                (controller as UIUDOBean).LoadFromForm(form);
                // Delete is cancelled only when CanDelete returns false; otherwise the bubble flag
                // is left unchanged.
                if (!((IUDOBean)controller).CanDelete())
                {
                    this.SetBubbleEvent(false, ((IUDOBean)controller).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);


                IOperationTimeRecordingAdjustment oOperationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecordingAdjustment);
                (oOperationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(form);
                (oOperationTimeRecordingAdjustment as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        private void RefreshBaseForm(string docentry, string ObjectType)
        {
            FormOpener.FindFormAndRefresh(ObjectType, ObjectType == "DORBEFEN_OperTRecAdj" ? "@DORBEFEN_OATR" : "@DORBEFEN_OOTR", "DocEntry", docentry, ObjectType == "DORBEFEN_OperTRecAdj" ? ObjectTypes.otOperationTimeRecordingAdjustment : ObjectTypes.otOperationOutputTimeRecordingAdjustment);
        }

        /// <summary>
        /// Gates every data event in this class: only forms whose FormTypeEx is exactly
        /// "DORBEFEN_OperTRecAdj" are handled (ordinal, case-sensitive match).
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
