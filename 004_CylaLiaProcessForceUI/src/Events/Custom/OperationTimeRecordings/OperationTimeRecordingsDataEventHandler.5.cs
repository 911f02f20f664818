/*
 * Handles data events for forms whose type is "DORBEFEN_OperTimeRec". Each handler builds an empty
 * operation time recording through UdoFactoryClass and fills it from the form with LoadFromForm.
 * It then either checks the data (update and delete), runs after-update logic, or writes the
 * values back to the form. The form is frozen around this work and unfrozen in a finally block, so
 * it is released even when an exception occurs. Failures are reported through
 * SetBubbleEvent(false, message).
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add on this form gets SetBubbleEvent(false), with no check and no message.
            SetBubbleEvent(false);

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is rebuilt from the form on each event; no state is kept between
                // handlers.
                IOperationTimeRecording p_Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emptyTimeRecording) as IOperationTimeRecording;
                (p_Document as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeUpdate decides whether the update goes on; on false the
                // document's ErrorDescription becomes the message.
                if (!(p_Document as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, p_Document.ErrorDescription);
                }
                else
                    SetBubbleEvent();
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID through the application here, not taken from
            // CurrentForm as in the other handlers.
            SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IOperationTimeRecording p_Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emptyTimeRecording) as IOperationTimeRecording;
                (p_Document as UDOBean).LoadFromForm(form);
                (p_Document as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (p_Document as UIUDOBean).LoadToForm(form);

                try
                {
                    // Sets the "Load" user data source to "1". If Item throws because the source
                    // does not exist, the catch creates it as a short number of size 5 and then
                    // sets it. So the first update on a form adds the source, and later updates
                    // only assign it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";

                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";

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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Created outside the try, so an exception from the factory is not turned into a
            // SetBubbleEvent message here.
            IOperationTimeRecording p_Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emptyTimeRecording) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (p_Document as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is only called when CanDelete is false; an allowed delete leaves
                // it untouched.
                if (!p_Document.CanDelete())
                {
                    SetBubbleEvent(false, p_Document.ErrorDescription);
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecording p_Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.emptyTimeRecording) as IOperationTimeRecording;
                (p_Document as UIUDOBean).LoadFromForm(form);
                (p_Document as UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is an exact, case-sensitive comparison, so only this form type reaches the
            // handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
