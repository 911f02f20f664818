/*
 * Runs the platform's data events for forms of type "DORBEFEN_OperTimeRec" through a newly created
 * operation time recording document. Each handler freezes the form, gets the document from the
 * factory and loads it from the form. It then either checks the document (before update, before
 * delete) or writes it back to the form (after update, after load), and unfreezes the form in a
 * finally block. SetBubbleEvent decides whether the platform goes on with the action, and adding
 * is always blocked. HandleEvent limits all of this to the matching form type.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
            // Adding is always refused: bubbling is turned off with no message, so no record can
            // be added through this form.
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
                IOperationTimeRecording bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                (bean as UIUDOBean).LoadFromForm(form);


                // The result of LoadToFormBeforeUpdate decides the update; on false, the
                // document's ErrorDescription goes with the cancellation as its message.
                if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, bean.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception also cancels the update and shows the exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or
                // checking throws.
                form.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID in the application's form collection rather than
            // taken from CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);

                IOperationTimeRecording bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                (bean as UDOBean).LoadFromForm(form);
                (bean as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (bean as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet; the catch then
                // adds it as a short number of size 5 and sets it, so either way the flag ends up
                // as "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER,5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                // This handler has no catch, so exceptions propagate to the caller, but the form
                // is still unfrozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) 
        {
            var form = businessObjectInfo.CurrentForm;
            IOperationTimeRecording bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (bean as UIUDOBean).LoadFromForm(form);

                // When CanDelete is false, the delete is cancelled with the document's error
                // description; the return still runs the finally block.
                if (!bean.CanDelete())
                {
                    SetBubbleEvent(false, bean.ErrorDescription);
                    return;
                }
            }
            catch (Exception e)
            {
                // An exception cancels the deletion with its message.
                SetBubbleEvent(false, e.Message);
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

                // After a record loads, the document reads the form and writes itself back, so the
                // form shows the document's view of the data.
                IOperationTimeRecording bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                (bean as UIUDOBean).LoadFromForm(form);
                (bean as UIUDOBean).LoadToForm(form);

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

        /// <summary>
        /// Handles events for the operation time recording form.
        /// </summary>
        /// <returns>
        /// true - if the event was handled
        /// false - if the event was not handled, it will trigger the engine to continue with the next handler
        /// </returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the form type; any other form returns false and is
            // left to the next handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }

    }


}
