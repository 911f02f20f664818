/*
 * Hooks the data events of forms whose type is "DORBEFEN_OperTimeRec" and routes each one through
 * an operation time recording document object. Every handler builds a fresh document from the
 * factory, fills it from the current form, and lets it decide or refresh what the form shows. Each
 * form is frozen while it works and unfrozen in a finally block. Adds are refused outright;
 * updates and deletes are vetoed through SetBubbleEvent with the document's ErrorDescription.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [Log]
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Passes false on every add, whatever the business object holds, so adding a record
            // through this form is always refused.
            SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;
            IOperationTimeRecording beforeUpdate;

            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The empty string and object type ask the factory for a blank operation time
                // recording, which LoadFromForm then fills with the form's current values.
                beforeUpdate = (IOperationTimeRecording)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
                (beforeUpdate as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeUpdate returns false to block the save; its ErrorDescription
                // then becomes the message passed with the veto.
                if (!(beforeUpdate as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, beforeUpdate.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                // Runs even when an exception was caught, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // This handler has no catch block, so any exception propagates to the caller after
                // the form is unfrozen.
                var OperationTimeRecording = (IOperationTimeRecording)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
                (OperationTimeRecording as UDOBean).LoadFromForm(form);
                (OperationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (OperationTimeRecording as UIUDOBean).LoadToForm(form);
                
                // Item throws when the "Load" data source is absent. The catch then adds it as a
                // short number of length 5 and sets it to "1", so either path ends with "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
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
            Form form = null;
            IOperationTimeRecording backFlushCountingDocument;

            form = businessObjectInfo.CurrentForm;
            // Created outside the try, so a factory failure here is not turned into a veto message
            // by this handler.
            backFlushCountingDocument = (IOperationTimeRecording)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
            try
            {
                form.Freeze(true);
                (backFlushCountingDocument as UIUDOBean).LoadFromForm(form);
                // The delete goes ahead unless CanDelete returns false.
                if (!backFlushCountingDocument.CanDelete())
                {
                    SetBubbleEvent(false, backFlushCountingDocument.ErrorDescription);
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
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
                // Reading the form and writing it straight back lets the document object reshape
                // the loaded data before it is shown.
                IOperationTimeRecording OperationTimeRecording = (IOperationTimeRecording)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
                (OperationTimeRecording as UIUDOBean).LoadFromForm(form);
                (OperationTimeRecording as UIUDOBean).LoadToForm(form);
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_OperTimeRec" are handled; the
            // comparison is case-sensitive and must match the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
