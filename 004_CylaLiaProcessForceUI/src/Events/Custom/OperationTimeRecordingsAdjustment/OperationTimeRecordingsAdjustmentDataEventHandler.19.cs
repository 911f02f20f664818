/*
 * Handles SAP Business One form data events for the operation time recording adjustment form. Each
 * handler except the add handlers builds a fresh document from UdoFactoryClass, fills it from the
 * form, and then either writes it back to the form or asks it whether the action may go on.
 * Failures reach SetBubbleEvent with the document's ErrorDescription or the exception message. The
 * form stays frozen while this runs and is unfrozen in a finally block, so a throwing step still
 * releases it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes false to SetBubbleEvent on every add, with no message and no check of the
            // form's contents.
            SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraws while the document reads and writes many form fields.
                form.Freeze(true);
                // A new document is made per event and no state is kept between handlers, so the
                // form is the only carrier of data.
                IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (document as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeUpdate stops the update and shows the
                // document's own error text; true lets it continue.
                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, document.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception while loading also stops the update, using the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application rather than taken from
            // CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // The order matters: AfterUpdate runs on data read from the form, and only then is
                // the result written back.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (document as UDOBean).LoadFromForm(form);
                (document as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (document as UIUDOBean).LoadToForm(form);
                // This try has no outer catch, so exceptions from the steps above propagate after
                // the form is unfrozen.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // Item throws when the "Load" source is absent, so it is added as a short
                    // number and then set to "1".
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
            // The document is created before the try, so a factory exception here is not caught
            // and the form is not yet frozen.
            IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                // Only a false CanDelete cancels the delete; otherwise the bubble result is left
                // untouched.
                if (!document.CanDelete())
                    SetBubbleEvent(false, document.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Loading the document from the form and back lets it recompute the displayed
                // fields.
                form.Freeze(true);
                IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OperTRecAdj" are handled, matching the EnableEvent
            // attribute.
            var isRightEvent = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
            return isRightEvent;
        }
    }
}
