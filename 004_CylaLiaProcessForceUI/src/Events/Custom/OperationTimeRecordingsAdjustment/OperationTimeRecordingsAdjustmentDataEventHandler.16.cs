/*
 * Handles SAP Business One form data events for the form type "DORBEFEN_OperTRecAdj", passing each
 * add, update, delete and load through a document object built by the factory. Each handler
 * creates a new document, reads the form into it and then runs a check or a post-update step.
 * Loads and finished updates also write the document back to the form. Before-handlers cancel the
 * action through SetBubbleEvent, using the document's error description or the exception message,
 * and the form stays frozen during the work until the finally block unfreezes it.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.UI.UserDataSources;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add on this form is cancelled, with no message given.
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
                IOperationTimeRecordingAdjustment operation = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes._OperationTimeRecordingAdjustment);
                operation.LoadFromForm(form);
                // When the pre-update check fails, the update is cancelled with the document's own
                // error text, and the return skips the later SetBubbleEvent(true).
                if (!operation.LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, operation.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler finds the form by its FormUID through the application instead of using
            // CurrentForm.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                IOperationTimeRecordingAdjustment operation = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes._OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                operation.LoadFromForm(form);
                // The document is told whether the database update succeeded before its state is
                // written back to the form.
                operation.AfterUpdate(businessObjectInfo.ActionSuccess);
                // This handler has no catch, so an exception here still unfreezes the form in
                // finally but then leaves the method.
                operation.LoadToForm(form);
                // The "Load" user data source is set to "1". If Item throws, taken to mean the
                // source does not exist yet, it is added as a short number of length 5 and then
                // set.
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
            var form = businessObjectInfo.CurrentForm;
            IOperationTimeRecordingAdjustment operation = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes._OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                operation.LoadFromForm(form);
                // When deletion is allowed, the bubble state is not changed here.
                if (!operation.CanDelete())
                    SetBubbleEvent(false, operation.ErrorDescription);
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecordingAdjustment operation = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes._OperationTimeRecordingAdjustment);
                operation.LoadFromForm(form);
                // Reading the form and writing it straight back refreshes the form from the
                // document after a record loads.
                operation.LoadToForm(form);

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
            // String.Equals(string) compares ordinally and is case-sensitive, so only this exact
            // form type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
