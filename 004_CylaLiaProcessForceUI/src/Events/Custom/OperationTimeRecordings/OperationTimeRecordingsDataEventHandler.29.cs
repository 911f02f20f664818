/*
 * Handles data events for the form type DORBEFEN_OperTimeRec by passing each one through a new
 * operation time recording document. Each handler gets the document from the UDO factory, fills it
 * from the form with LoadFromForm, and then lets the document check or recompute its values. Where
 * needed, LoadToForm writes the results back to the form. Refusals go through SetBubbleEvent with
 * the document's ErrorDescription or the exception message. The form is frozen during the work and
 * unfrozen in finally blocks, so a throw still unfreezes it, and no document is kept between
 * events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Passes false to SetBubbleEvent on every add, without looking at the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //do nothing
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                IOperationTimeRecording recording = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;

                recording.LoadFromForm(oForm);

                // LoadToFormBeforeUpdate both decides the outcome and writes to the form: true
                // lets the update go ahead, false returns the document's ErrorDescription.
                if (recording.LoadToFormBeforeUpdate(oForm))
                    SetBubbleEvent(true);
                else
                    SetBubbleEvent(false, recording.ErrorDescription);
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Gets the form by FormUID instead of CurrentForm. This handler has no catch, so
            // exceptions propagate once finally has unfrozen the form.
            Form oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                oForm.Freeze(true);
                
                IOperationTimeRecording recording = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;

                recording.LoadFromForm(oForm);

                // ActionSuccess is passed on so the document can react to a failed update as well
                // as a successful one.
                recording.AfterUpdate(businessObjectInfo.ActionSuccess);
                recording.LoadToForm(oForm);

                try
                {
                    // Item throws when no "Load" data source exists yet. The catch then adds one
                    // as a short number of size 5 and sets it, so the flag ends as "1" either way.
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    oForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;

            // Creating the document outside the try means a failure here is not turned into a
            // bubble-event message.
            IOperationTimeRecording recording = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;

            try
            {
                oForm.Freeze(true);

                recording.LoadFromForm(oForm);

                // Only a refusal calls SetBubbleEvent. When CanDelete is true, nothing is set.
                if (!recording.CanDelete())
                {
                    SetBubbleEvent(false, recording.ErrorDescription);
                    return;
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IOperationTimeRecording recording = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                // Loading the form into the document and straight back lets the document refresh
                // the displayed values after each load.
                recording.LoadFromForm(oForm);
                recording.LoadToForm(oForm);
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the same form type as the EnableEvent attribute, so other forms are skipped.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
