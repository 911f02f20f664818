/*
 * Two SAP Business One UI event handlers serve the operation time recording document. The context
 * menu handler adds or deletes a matrix row through MatrixContextMenuManager, passing it a new
 * document object, and then disposes the menu. The data event handler, on update, delete and load,
 * creates a new document through UdoFactoryClass, fills it from the form, and has it validate or
 * write values back. The form is frozen during that work and unfrozen in a finally block. A
 * rejected event is cancelled through SetBubbleEvent, with the document's ErrorDescription or the
 * exception message.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

    [EnableEvent("DORBEFEN_EmplTimeRec")]
    internal class OperationTimeRecordingEmplyeeTimeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The event type is read once for each branch. Any type other than Add or Delete does
            // nothing, and the menu is then not disposed.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A new document created with an empty key is passed to the manager for the row
                // change. The menu is disposed only after the row has been added.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fms_OperationTimeRecording) as IOperationTimeRecording);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fms_OperationTimeRecording) as IOperationTimeRecording);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }

    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add raised from this form is cancelled before it happens.
            SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fms_OperationTimeRecording) as IOperationTimeRecording;
                operationTimeRecording.LoadFromForm(form);
                // If LoadToFormBeforeUpdate returns false, the update is cancelled with the
                // document's ErrorDescription. If it returns true, bubbling is set explicitly so
                // the update continues.
                if (!operationTimeRecording.LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception exception)
            {
                // Any exception while loading or checking also cancels the update and shows the
                // exception's message.
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                // Runs on success and on failure, so an exception cannot leave the form frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up through the application by FormUID, not taken from
            // CurrentForm.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fms_OperationTimeRecording) as IOperationTimeRecording;
                (operationTimeRecording as UDOBean).LoadFromForm(form);
                (operationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // AfterUpdate has just received ActionSuccess. The document's values are then
                // written back to the form.
                operationTimeRecording.LoadToForm(form);

                try
                {
                    // If the "Load" user data source does not exist yet, Item throws. The catch
                    // then adds it as a short number of size 5 and sets it to "1".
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
            // The document is created outside the try, so a failure here is not turned into a
            // cancelled delete.
            IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fms_OperationTimeRecording) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                operationTimeRecording.LoadFromForm(form);
                // When CanDelete is false, the delete is cancelled with the reason. When it is
                // true, bubbling is left unchanged.
                if (!operationTimeRecording.CanDelete())
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fms_OperationTimeRecording) as IOperationTimeRecording;
                operationTimeRecording.LoadFromForm(form);
                // Values go from the form into the document and back again, so whatever the
                // document derives on load appears on the newly loaded record.
                operationTimeRecording.LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms of type DORBEFEN_OperTimeRec.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
