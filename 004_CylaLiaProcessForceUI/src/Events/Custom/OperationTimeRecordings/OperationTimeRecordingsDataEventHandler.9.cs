/*
 * Handles SAP Business One form data events for "DORBEFEN_OperTimeRec" forms through an operation
 * time recording document. Each handler freezes the form, builds a new document from the factory,
 * loads it from the form, runs a check or follow-up step, and unfreezes the form in a finally
 * block. Adds are always refused, updates go ahead only when LoadToFormBeforeUpdate returns true,
 * and deletes go ahead only when CanDelete returns true. Handlers share no state, and most turn
 * exceptions into a cancelled event carrying the message.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Base;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public OperationTimeRecordingsDataEventHandler() : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add from this form, with no message; OnFormDataAddAfter does nothing.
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
                // The freeze stops redraws while the document reads and writes the form; the
                // finally block always lifts it, even when an exception is thrown.
                form.Freeze(true);
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording) as API.Documents.OperationTimeRecording.IOperationTimeRecording;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                // The boolean result decides the update; on false the document's ErrorDescription
                // becomes the message that cancels it.
                if (!(document as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, document.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception from creating, loading or checking the document also cancels the
                // update.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, the form is found by FormUID in the application's Forms
            // collection rather than taken from CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
              
                form.Freeze(true);

                // AfterUpdate gets ActionSuccess, so it sees whether the update worked. This
                // handler has no catch, so exceptions reach the caller once the form is unfrozen.
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording) as API.Documents.OperationTimeRecording.IOperationTimeRecording;
                (document as API.Core.UDOBean).LoadFromForm(form);
                (document as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (document as API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // If the "Load" user data source does not exist, Item throws and the catch
                    // creates it as a short number of length 5 before setting "1".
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
            // The document is created before the try, so a failure here skips both the catch and
            // the freeze.
            var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording) as API.Documents.OperationTimeRecording.IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, the bubble event is left as it was and the delete
                // goes ahead.
                if (!document.CanDelete())
                {
                    SetBubbleEvent(false, document.ErrorDescription);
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
                // After a record loads, the form's data goes through the document and back, so the
                // form shows the document's view; exceptions cancel the event.
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording) as API.Documents.OperationTimeRecording.IOperationTimeRecording;
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.UIUDOBean).LoadToForm(form);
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
            // Only events from forms of type "DORBEFEN_OperTimeRec" are handled; the comparison is
            // exact and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
