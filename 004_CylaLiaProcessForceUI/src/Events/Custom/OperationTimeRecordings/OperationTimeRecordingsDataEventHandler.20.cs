/*
 * Handles the SAP Business One data events for the operation time recording form. Each handler
 * except add builds a fresh document bean from the factory, loads it from the form, runs one step
 * on it, and may write it back to the form. The form is frozen during each step and unfrozen in a
 * finally block. Adds are always cancelled, updates are validated before and followed up after,
 * and deletes are checked first. A failure usually cancels the event with the error text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Handles data events only for forms whose FormTypeEx is "DORBEFEN_OperTimeRec"; HandleEvent
    /// applies the same check per event.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adding is always stopped: the event is cancelled with no message, whatever the form
            // holds.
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
                IOperationTimeRecording bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                (bean as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeUpdate vetoes the update, and the bean's
                // ErrorDescription becomes the message shown.
                if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, bean.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception while building or checking the bean also cancels the update,
                // passing on the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form redrawing even when the check threw.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Here the form is looked up by FormUID through the application.
            var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // AfterUpdate gets ActionSuccess, so it can act on whether the save went through;
                // LoadToForm then refreshes the form from the bean.
                IOperationTimeRecording bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                (bean as UDOBean).LoadFromForm(form);
                (bean as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (bean as UIUDOBean).LoadToForm(form);
                // This block has no catch of its own, so errors from the bean steps reach the
                // caller, with only the freeze undone.
                try
                {
                    // Setting "Load" throws while the user data source does not exist, so the
                    // catch adds it as a short number of size 5 and sets it again.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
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
            // The bean is created before the try, so a failure in the factory is not caught by
            // this handler.
            IOperationTimeRecording bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (bean as UIUDOBean).LoadFromForm(form);
                // When CanDelete is false, the delete is cancelled with the bean's
                // ErrorDescription.
                if (!bean.CanDelete())
                {
                    this.SetBubbleEvent(false, bean.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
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

                // The data is loaded from the form and written straight back through the bean.
                IOperationTimeRecording bean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                (bean as UIUDOBean).LoadFromForm(form);
                (bean as UIUDOBean).LoadToForm(form);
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
            // The comparison is exact and case-sensitive, so only this exact FormTypeEx is
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
