/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_OperTimeRec" through an
 * operation time recording bean that the factory creates fresh for each event, so no state is
 * shared between handlers. Most handlers freeze the form, load the bean from it, run a check or a
 * post-update step, and may write the bean back into the form. Errors cancel the event by passing
 * false and a message to SetBubbleEvent. Adding is always refused.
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
            // Every add is cancelled before it runs, with no message shown, so the add-after
            // handler has nothing to do.
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IOperationTimeRecording documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (documentBean as UIUDOBean).LoadFromForm(currentForm);
                // A false result blocks the update and shows the bean's ErrorDescription. True
                // lets the update go ahead.
                if (!(documentBean as UIUDOBean).LoadToFormBeforeUpdate(currentForm))
                {
                    SetBubbleEvent(false, documentBean.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when a step throws.
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID in the application's Forms collection.
            Form currentForm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                currentForm.Freeze(true);
                // The bean is loaded from the form and told through ActionSuccess whether the
                // update worked, then written back into the form.
                IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operationTimeRecording as UDOBean).LoadFromForm(currentForm);
                (operationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (operationTimeRecording as UIUDOBean).LoadToForm(currentForm);
                // Item throws if the "Load" source does not exist yet. The catch then adds it as a
                // short number of size 5 and sets it again. Outer exceptions are not caught, so
                // they pass on after the unfreeze.
                try
                {
                    currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    return;
                }
                catch
                {
                    currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    return;
                }
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            // The bean is created outside the try, so a factory exception escapes without
            // cancelling the delete.
            IOperationTimeRecording documentBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
            try
            {
                currentForm.Freeze(true);
                (documentBean as UIUDOBean).LoadFromForm(currentForm);
                // Only a failed CanDelete cancels the delete. Otherwise the bubble setting is left
                // as it is.
                if (!documentBean.CanDelete())
                {
                    SetBubbleEvent(false, documentBean.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // Loading from the form and then back into it refreshes what the form shows for
                // the loaded record.
                IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                (operationTimeRecording as UIUDOBean).LoadFromForm(currentForm);
                (operationTimeRecording as UIUDOBean).LoadToForm(currentForm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Case-sensitive, exact comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OperTimeRec" are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
