/*
 * Handles the SAP Business One data events of the operation time recording adjustment form. Each
 * handler that touches data creates an empty adjustment document from the factory and fills it
 * from the form's current values. Depending on the event, the handler then validates the document,
 * post-processes it, or writes it back into the form. Adding is always cancelled, while updates
 * and deletes proceed only when the document approves them. Handlers that work on the form freeze
 * it and unfreeze it in a finally block, so an exception does not leave the form frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// HandleEvent compares against this same form type string, so keep the two values identical.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add without a message, so no document can be added through this form.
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
                // The document starts empty and takes all of its data from the form, so the
                // handler keeps no state between events.
                IOperationTimeRecordingAdjustment document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                // The result of LoadToFormBeforeUpdate decides the update: false cancels it and
                // shows the document's ErrorDescription.
                if (!(document as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, document.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception also cancels the update and shows the exception text.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one fetches the form by FormUID through the
            // application instead of using CurrentForm.
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // AfterUpdate receives ActionSuccess, so it runs whether or not the update
                // succeeded.
                IOperationTimeRecordingAdjustment document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (document as API.Core.UDOBean).LoadFromForm(form);
                (document as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (document as API.Core.UIUDOBean).LoadToForm(form);
                // Sets the "Load" user data source to "1". If Item throws, for example because the
                // source does not exist yet, the source is created as a short number of size 5 and
                // then set.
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
            Form form = businessObjectInfo.CurrentForm;
            IOperationTimeRecordingAdjustment document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                // A false result from CanDelete cancels the delete with the document's error text;
                // otherwise the bubble setting is left unchanged.
                if (!document.CanDelete())
                    SetBubbleEvent(false, document.ErrorDescription);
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
                // On load, the form's values pass through the document and are written back into
                // the form.
                IOperationTimeRecordingAdjustment document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.UIUDOBean).LoadToForm(form);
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
            // Equals is an ordinal, case-sensitive comparison against the form's type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
