/*
 * Handles data events for one form type by building a fresh document object for each event and
 * filling it from the form. Before-update and before-delete checks ask that document to approve
 * the change and cancel the event with its error text when it refuses. After-update and after-load
 * handlers write the document's state back to the form. Every handler except the add handlers
 * freezes the form while it works and unfreezes it in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clearing the bubble flag cancels every add made through this form, so no new record
            // gets past this handler.
            base.SetBubbleEvent(false);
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


                IOperationTimeRecordingAdjustment data = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                    ObjectTypes.OperationTimeRecordingAdjustment);
                (data as UIUDOBean).LoadFromForm(form);
                // A false result means the document rejected the pending update, so its
                // ErrorDescription is shown and the update is cancelled.
                if (!(data as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    base.SetBubbleEvent(false, data.ErrorDescription);
                    return;
                }

                // The bubble flag is set explicitly so the update goes ahead only after the check
                // above has passed.
                base.SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by its UID through the application here, not taken from
            // CurrentForm as in the other handlers.
            var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);

                // This handler has no catch, so an exception from these steps reaches the caller
                // after the finally block has unfrozen the form.
                IOperationTimeRecordingAdjustment data
                    = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (data as UDOBean).LoadFromForm(form);
                (data as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (data as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet, so the catch
                // creates it as a short number of size 5 and then sets it; either way the flag
                // ends up as "1".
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

            var form = businessObjectInfo.CurrentForm;
            IOperationTimeRecordingAdjustment data
                    = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                (data as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true the bubble flag is left untouched and the delete
                // proceeds.
                if (!data.CanDelete())
                {
                    base.SetBubbleEvent(false, data.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any exception while loading or checking also cancels the delete and shows the
                // exception message.
                base.SetBubbleEvent(false, ex.Message);
                return;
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
                // The record just loaded is read into the document and written straight back, so
                // any values LoadToForm sets appear as soon as the record opens.
                IOperationTimeRecordingAdjustment data
                    = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                        ObjectTypes.OperationTimeRecordingAdjustment);
                (data as UIUDOBean).LoadFromForm(form);
                (data as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This string must match the one in the EnableEvent attribute; the comparison is
            // ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
