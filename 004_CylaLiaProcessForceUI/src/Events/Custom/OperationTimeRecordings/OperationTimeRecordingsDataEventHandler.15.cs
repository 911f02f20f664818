/*
 * Handles SAP Business One form data events for operation time recording forms by passing each
 * update, delete and load through a newly created document bean. Each handler freezes the form,
 * fills the bean from the form, then validates it, post-processes it or writes it back, and
 * unfreezes the form in a finally block. A failed check cancels the event through SetBubbleEvent
 * with the bean's ErrorDescription, and a caught exception cancels it with the exception message.
 * After an update, a "Load" user data source is set to "1" and is created the first time it is
 * needed.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Common;
using CylaLia.ProcessForce.UI.Forms.Common;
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
            // Adding is refused unconditionally: every add from this form is cancelled, and no
            // message is passed.
            SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the form from CurrentForm, whereas OnFormDataUpdateAfter looks the form up by
            // FormUID through the application.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // A new bean with an empty code is created for each event, so it carries no state
                // between events and knows only what LoadFromForm copies into it.
                IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;

                //Load form into object Bean
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);

                //Object Bean before update and form update
                if (!(operationTimeRecording as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    //If object Bean fails Before Update cancel the Update of the form by calling the below method   
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
                    // Returning here skips SetBubbleEvent(true), and the finally block still
                    // unfreezes the form.
                    return;
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or validating also cancels the update and reports
                // the exception text.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawing after a cancel, an early return
                // or an exception.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler has no catch, so exceptions reach the caller once finally has unfrozen
            // the form.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);

                // The order matters: the bean is filled from the form, AfterUpdate gets the
                // ActionSuccess flag, and only then is the result written back into the form.
                IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;

                (operationTimeRecording as UDOBean).LoadFromForm(form);
                (operationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (operationTimeRecording as UIUDOBean).LoadToForm(form);
                // Item throws while the "Load" data source does not exist yet, so the catch adds
                // it as a short number of size 5 and sets it to "1". On later updates the first
                // branch succeeds directly.
                try
                {
                    form.DataSources.UserDataSources.Item(@"Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add(@"Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item(@"Load").Value = "1";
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
            // Created before the try, so a failure in CreateDocument is not caught here and
            // happens before the form is frozen.
            IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass
                .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;
            try
            {
                form.Freeze(true);

                //Load form into object Bean
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                // CanDelete can veto the delete and report its ErrorDescription. When it passes,
                // SetBubbleEvent is not called at all.
                if (!operationTimeRecording.CanDelete())
                {
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
                    return;
                }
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is read into the bean and written straight back, so anything LoadToForm
                // sets replaces what the data load has just shown.
                form.Freeze(true);

                //Create uDO object Bean to give access to methods and properties
                IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as CylaLia.ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording;

                //Load form into object Bean

                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                (operationTimeRecording as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                // Unlike the after-update handler, exceptions here are caught and reported through
                // SetBubbleEvent.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OperTimeRec reach the handlers below; the match is exact
            // and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals(@"DORBEFEN_OperTimeRec");
        }

    }
}
