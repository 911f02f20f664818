/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_OperTimeRec" by building a
 * fresh operation time recording document through the UDO factory for each event and loading it
 * from the form. Adding is cancelled outright. Update and delete continue only if the document
 * accepts them. After an update or load, the document writes its state back to the form. Each
 * handler keeps no state of its own, and the form is the only thing the calls share.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public OperationTimeRecordingsDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add is cancelled here without a message, whatever the form holds.
            base.SetBubbleEvent(false);
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while values are read and rewritten; the
                // finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                IOperationTimeRecording document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (document as UIUDOBean).LoadFromForm(form);
                // The boolean result decides whether SAP goes on with the update; false cancels it
                // and shows the document's ErrorDescription.
                if ((document as UIUDOBean).LoadToFormBeforeUpdate(form))
                {

                    base.SetBubbleEvent(true);
                }
                else
                {
                    base.SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from creating, loading or checking the document also cancels the
                // update, showing the exception message.
                base.SetBubbleEvent(false, ex.Message);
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
            Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // This try has no catch, so an exception from AfterUpdate or LoadToForm propagates to
            // the caller once the form is unfrozen.
            try
            {
                form.Freeze(true);
                IOperationTimeRecording document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (document as UDOBean).LoadFromForm(form);
                (document as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (document as UIUDOBean).LoadToForm(form);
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

            Form form = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a failure in the factory is not turned
            // into a cancelled delete here.
            IOperationTimeRecording document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;

            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, no bubble setting is made here and the delete is
                // not blocked by this handler.
                if (!document.CanDelete())
                {
                    base.SetBubbleEvent(false, document.ErrorDescription);
                }
            
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is loaded from the form and written straight back, so its
                // LoadToForm logic runs on every load of a record.
                IOperationTimeRecording document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);



            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OperTimeRec" are handled. This matches the EnableEvent
            // attribute on the class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }

    }
}
