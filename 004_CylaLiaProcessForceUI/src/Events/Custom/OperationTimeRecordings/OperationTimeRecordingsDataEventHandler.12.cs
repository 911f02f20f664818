using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Custom data event handler for Operation Time Recordings documents.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Called before adding a new Operation Time Recording.
        /// Cancels the default add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Plain adds are always cancelled here, so this form never saves a new record through
            // the standard add.
            SetBubbleEvent(false);
        }

        /// <summary>
        /// Called after adding a new Operation Time Recording.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Called before updating an Operation Time Recording.
        /// Cancels the update when the document rejects the form data.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // A fresh document is built on each event and filled from the form, so no state
                // carries over between events.
                IOperationTimeRecording otr = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otrOperationTimeRecording) as IOperationTimeRecording;
                (otr as UIUDOBean).LoadFromForm(form);

                // A false result means the document rejected the form data; its ErrorDescription
                // becomes the message shown when the update is cancelled.
                if (!(otr as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, otr.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception while checking also cancels the update, so a failed check never
                // lets the save go through.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Freeze(false) sits in finally so the form is unfrozen even when loading or
                // checking throws.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Called after updating an Operation Time Recording.
        /// Reloads form data after save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is looked up by FormUID from the application instead of taken from
            // CurrentForm.
            Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // This method has no catch, so an exception after the save reaches the caller, but
                // the finally still unfreezes the form.
                form.Freeze(true);

                IOperationTimeRecording otr = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otrOperationTimeRecording) as IOperationTimeRecording;

                (otr as UDOBean).LoadFromForm(form);
                (otr as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (otr as UIUDOBean).LoadToForm(form);

                try
                {
                    // Setting the value throws when the "Load" user data source does not exist
                    // yet, so the catch adds it once and then sets it; later saves on the same
                    // form reuse it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // Create the data source if it doesn't exist yet
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Called before deleting an Operation Time Recording.
        /// Cancels the deletion when the record cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            IOperationTimeRecording otr = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otrOperationTimeRecording) as IOperationTimeRecording;

            try
            {
                form.Freeze(true);
                (otr as UIUDOBean).LoadFromForm(form);

                // Only a failed CanDelete cancels; otherwise the event is left to proceed as it
                // is.
                if (!otr.CanDelete())
                {
                    SetBubbleEvent(false, otr.ErrorDescription);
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

        /// <summary>
        /// Called after loading Operation Time Recording data from the database into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IOperationTimeRecording otr = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otrOperationTimeRecording) as IOperationTimeRecording;
                (otr as UIUDOBean).LoadFromForm(form);
                (otr as UIUDOBean).LoadToForm(form);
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

        /// <summary>
        /// Determines whether this handler processes events for the current form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only when FormTypeEx exactly matches the type given in
            // EnableEvent.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
