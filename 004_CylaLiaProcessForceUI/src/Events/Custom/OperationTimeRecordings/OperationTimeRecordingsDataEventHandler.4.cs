/*
 * Runs the data events of forms whose type is "DORBEFEN_OperTimeRec", which is the only type
 * HandleEvent accepts. Each event builds a fresh operation time recording document from the
 * factory and fills it from the form's current data. The document then decides whether an update
 * or delete may proceed, reacts to a finished update, or pushes its values back onto the form
 * after a load. Adding is always refused. Every handler freezes the form during this work and
 * unfreezes it in a finally block, so an exception does not leave the form frozen.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// The form type given here matches the string that HandleEvent tests.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The Log attribute is excluded here, so constructing the handler is not logged.
        /// </summary>
        [Log(AttributeExclude = true)]
        public OperationTimeRecordingsDataEventHandler()
        {
        }

        [Log ]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add for this form type, whatever the form holds.
            SetBubbleEvent(false);
        }

        [Log ]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log ]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var operationTimeRecording = UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                // The document's check decides the outcome: false cancels the update and shows its
                // ErrorDescription, true lets it proceed.
                if (!(operationTimeRecording as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception e)
            {
                // Any exception while building or checking the document cancels the update and
                // shows the exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log ]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Looks the form up by its UID through the application, whereas the other handlers use
            // CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // This handler has no catch block, so an exception still unfreezes the form but then
            // passes to the caller.
            try
            {
                form.Freeze(true);
                var operationTimeRecording =
                    UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operationTimeRecording as UDOBean).LoadFromForm(form);
                ((UDOBean)(operationTimeRecording)).AfterUpdate(businessObjectInfo.ActionSuccess);

                (operationTimeRecording as UIUDOBean).LoadToForm(form);
                
                // Marks the form with "Load" set to "1". If reading the user data source throws,
                // it is assumed missing, so it is added as a five-digit short number and then set.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load",
                        BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log ]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var operationTimeRecording =
                UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                // A failed check cancels the delete with the document's error text. A passed check
                // leaves the bubble setting untouched here.
                if (!operationTimeRecording.CanDelete())
                {
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log ]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var operationTimeRecording =
                    UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                (operationTimeRecording as UIUDOBean).LoadToForm(form);
            }
            catch (Exception e)
            {
                // A failure while reloading sets the bubble flag to false and reports the
                // exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log ]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive, so only an exact FormTypeEx match is
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
