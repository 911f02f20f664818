/*
 * Handles SAP Business One form data events for one form type, passing each add, update, delete
 * and load through an operation time recording document built by UdoFactoryClass. Each handler
 * builds a new document, copies the form's values into it with LoadFromForm, and then runs a
 * check, a post-update step or a write-back to the form. The form stays frozen during this work
 * and is unfrozen in finally. Most failures become SetBubbleEvent(false, message), and the class
 * keeps no fields between events.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// This string must match the FormTypeEx that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add is refused, and OnFormDataAddAfter is empty.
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
                form.Freeze(true);

                // A new document is built for each event, so nothing carries over from earlier
                // events.
                var operation_time_recording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operation_time_recording as UIUDOBean).LoadFromForm(form);

                // A false result cancels the update and reports the document's ErrorDescription; a
                // true result lets the update go ahead.
                if (!(operation_time_recording as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, operation_time_recording.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application, not taken from CurrentForm
            // as the other handlers do.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // This try has no catch, so an exception reaches the caller after the form is
            // unfrozen.
            try
            {
                form.Freeze(true);
                var operation_time_recording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operation_time_recording as UDOBean).LoadFromForm(form);
                (operation_time_recording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (operation_time_recording as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" source does not exist yet. The catch then adds it as
                // a short number of size 5 and sets it to 1, so either path ends with the value 1.
                try
                {
                    form.DataSources.UserDataSources.Item(@"Load").Value = @"1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add(@"Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item(@"Load").Value = @"1";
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
            // The document is created outside the try, so a factory exception is not turned into a
            // bubble message.
            var operation_time_recording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (operation_time_recording as UIUDOBean).LoadFromForm(form);
                // Only a refusal sets the bubble flag; when CanDelete is true, the flag is left
                // unchanged.
                if (!operation_time_recording.CanDelete())
                {
                    SetBubbleEvent(false, operation_time_recording.ErrorDescription);
                }
            }
            catch (System.Exception ex)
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
                form.Freeze(true);

                var operation_time_recording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operation_time_recording as UIUDOBean).LoadFromForm(form);
                (operation_time_recording as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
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
            // Equals here is an ordinal, case-sensitive comparison, so only this exact form type
            // is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
