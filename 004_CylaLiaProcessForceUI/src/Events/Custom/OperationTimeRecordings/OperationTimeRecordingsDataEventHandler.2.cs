/*
 * Handles SAP Business One data events for operation time recording forms. Each handler freezes
 * the form, has the factory build a new operation time recording document, and loads the form's
 * current values into it. It then validates the data or writes the document's results back to the
 * form, and unfreezes the form in a finally block. Errors cancel the event through SetBubbleEvent,
 * with the message as the reason. HandleEvent picks the forms this applies to.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using PostSharp.Patterns.Diagnostics;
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
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Bubbling is set false with no condition, so every add raised through this handler is
            // cancelled.
            base.SetBubbleEvent(false);
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                ((udo as UIUDOBean)).LoadFromForm(form);
                // A false result cancels the update and passes the document's ErrorDescription as
                // the reason. True lets the update go ahead.
                if (!((udo as UIUDOBean)).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                else
                    base.SetBubbleEvent(true);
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
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID rather than taken from CurrentForm. There is no
            // catch here, so exceptions propagate, but the finally still unfreezes the form.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                (udo as UDOBean).LoadFromForm(form);
                (udo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as UIUDOBean).LoadToForm(form);

                try
                {
                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then adds it as a short number of size 5 and sets it to "1". Any exception
                    // from this line, not just a missing source, takes that path.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    ((IUserDataSources)form.DataSources.UserDataSources).Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                ((udo as UIUDOBean)).LoadFromForm(form);
                // Only a failed check touches bubbling; a deletable document leaves the event's
                // bubble state as it was.
                if (!((IUDOBean)udo).CanDelete())
                    base.SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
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
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                // A failure while refreshing the loaded form cancels the load event with the
                // exception message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match against the same form type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
