/*
 * Handles SAP Business One data events for the operation time recording form. Each handler asks
 * the factory for a fresh document, reads the form into it, runs one document-level step and,
 * where needed, writes the document back to the form. Adds are always cancelled. Updates and
 * deletes are cancelled with the document's error description when its checks fail. Every handler
 * freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add from this form unconditionally, before any document is built or
            // checked.
            base.SetBubbleEvent(false);
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var formUID = businessObjectInfo.CurrentForm;
            try
            {
                formUID.Freeze(true);
                // A new, empty document is filled from the current form values, so no state
                // carries over between events.
                var oprTimeRecording = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTR) as IOperationTimeRecording;
                var oprTimeRecordingUIUDOBean = oprTimeRecording as UIUDOBean;
                oprTimeRecordingUIUDOBean.LoadFromForm(formUID);
                // A false result cancels the update and shows the document's ErrorDescription. Any
                // exception also cancels it, with the exception message.
                if(!oprTimeRecordingUIUDOBean.LoadToFormBeforeUpdate(formUID)) SetBubbleEvent(false, ((IUDOBean)oprTimeRecording).ErrorDescription);
                else SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formUID.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks the form up by its UID through the
            // application rather than using CurrentForm.
            var formUID = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                formUID.Freeze(true);
                var oprTimeRecording = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTR) as IOperationTimeRecording;
                var oprTimeRecordingUIUDOBean = oprTimeRecording as UDOBean;
                oprTimeRecordingUIUDOBean.LoadFromForm(formUID);
                // AfterUpdate receives whether the save succeeded, and the document's state is
                // then written back to the form. There is no catch here, so an exception
                // propagates after the form is unfrozen.
                oprTimeRecordingUIUDOBean.AfterUpdate(businessObjectInfo.ActionSuccess);
                (oprTimeRecording as UIUDOBean).LoadToForm(formUID);
                // If Item throws because the "Load" user data source does not exist yet, the catch
                // adds it as a short number of size 5 and sets it. The first update on a form
                // therefore creates it.
                try
                {
                    formUID.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    formUID.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    formUID.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                formUID.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formUID = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a factory failure is not caught here.
            var oprTimeRecording = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTR) as IOperationTimeRecording;
            try
            {
                formUID.Freeze(true);
                (oprTimeRecording as UIUDOBean).LoadFromForm(formUID);
                // The delete is cancelled only when CanDelete is false. Otherwise the bubble state
                // is left untouched.
                if (!((IUDOBean)oprTimeRecording).CanDelete()) SetBubbleEvent(false, ((IUDOBean)oprTimeRecording).ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                formUID.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formUID = businessObjectInfo.CurrentForm;

            try
            {
                formUID.Freeze(true);
                // After a record loads, the document reads the form and writes back to it, letting
                // it refresh fields derived from the loaded data.
                var opRecording = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OTR) as IOperationTimeRecording;
                (opRecording as UIUDOBean).LoadFromForm(formUID);
                (opRecording as UIUDOBean).LoadToForm(formUID);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }

            finally
            {
                formUID.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OperTimeRec" are handled; all other forms are skipped.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
