/*
 * Handles data events for forms of type "DORBEFEN_OperTimeRec". For each event, it creates an
 * operation time recording document through the UDO factory, fills it from the form, and then
 * validates the document, finishes it or writes it back to the form. Every handler except the add
 * handler freezes the form while it works and unfreezes it in a finally block. Failures are
 * reported through SetBubbleEvent with false and a message.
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
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add attempt is answered with false, without loading or checking any document.
            SetBubbleEvent(false);
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the event info here, while the after-update handler looks it
            // up by FormUID instead.
            Form businessObjectForm = businessObjectInfo.CurrentForm;

            try
            {
                businessObjectForm.Freeze(true);
                IOperationTimeRecording doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_OBJ_OperationTimeRecording) as IOperationTimeRecording;
                doc.LoadFromForm(businessObjectForm);
                // The bubble flag follows the document's result: true lets the update proceed, and
                // false carries the document's ErrorDescription as the message.
                if (!doc.LoadToFormBeforeUpdate(businessObjectForm))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // An exception from the factory, the load or the check also yields false, with the
                // exception text as the message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                businessObjectForm.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is fetched from the application by the form UID carried in the event info.
            Form businessObjectForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                businessObjectForm.Freeze(true);
                IOperationTimeRecording doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_OBJ_OperationTimeRecording) as IOperationTimeRecording;
                doc.LoadFromForm(businessObjectForm);
                // ActionSuccess is passed through, so the document can tell whether the update
                // succeeded. The document is then written back to the form.
                doc.AfterUpdate(businessObjectInfo.ActionSuccess);
                doc.LoadToForm(businessObjectForm);
                // This try has no catch of its own for other errors, so exceptions from the
                // document steps propagate once the form is unfrozen.
                try
                {
                    businessObjectForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // If reading the "Load" user data source throws, for example when it is
                    // absent, it is added as a short number of size 5 and then set to "1".
                    businessObjectForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    businessObjectForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally {
                businessObjectForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form businessObjectForm = businessObjectInfo.CurrentForm;
            // The document is created before the try, so an exception from the factory here
            // escapes the handler uncaught.
            var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
              ObjectTypes.UDO_T_OBJ_OperationTimeRecording) as IOperationTimeRecording;
            try
            {
                businessObjectForm.Freeze(true);
                doc.LoadFromForm(businessObjectForm);
                // Only a failed CanDelete check sets false. A passing check leaves the bubble flag
                // untouched.
                if (!doc.CanDelete())
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                businessObjectForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form businessObjectForm = businessObjectInfo.CurrentForm;
            try
            {
                businessObjectForm.Freeze(true);
                IOperationTimeRecording doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_OBJ_OperationTimeRecording) as IOperationTimeRecording;
                doc.LoadFromForm(businessObjectForm);
                // The document is loaded from the form and immediately written back, which lets it
                // refresh the form's displayed values.
                doc.LoadToForm(businessObjectForm);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                businessObjectForm.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This matches the same form type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
