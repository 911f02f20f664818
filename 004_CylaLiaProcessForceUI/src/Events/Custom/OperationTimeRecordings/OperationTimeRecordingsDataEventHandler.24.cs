/*
 * Handles data events for DORBEFEN_OperTimeRec forms by passing each form through a new Operation
 * Time Recording document from the factory. Each handler freezes the form and copies the form's
 * data into that document. It then asks the document to check or react, and where needed writes
 * the result back to the form. The form is unfrozen in a finally block. Failures are reported by
 * stopping the event with SetBubbleEvent(false) and a message.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the add unconditionally, with no message, so records cannot be added through
        /// this form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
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
                // A new document is created on every call, so no state carries over between
                // handlers.
                var udo = (global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (ObjectTypes)UDOTypes.Operation_Time_Recording) as IOperationTimeRecording);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // If LoadToFormBeforeUpdate returns false, the update is stopped and the
                // document's ErrorDescription is shown. Otherwise the event is explicitly allowed
                // to continue.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                    return;
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception e)
            {
                // Any exception from the factory or the document also stops the update, using the
                // exception message.
                SetBubbleEvent(false, e.Message);
                return;
            }

            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks up the form by FormUID through the
            // application instead of using CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var udo = (global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (ObjectTypes)UDOTypes.Operation_Time_Recording) as IOperationTimeRecording);
                (udo as CylaLia.ProcessForce.API.Core.UDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // Sets the user data source "Load" to "1". If Item throws because the source is
                // missing, the catch creates it as a short number of size 5 and then sets it.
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
                // There is no catch here, so exceptions leave this method once the form has been
                // unfrozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so an exception from the factory here is not
            // turned into a message by the catch.
            var udo = (global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (ObjectTypes)UDOTypes.Operation_Time_Recording) as IOperationTimeRecording);
            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // If CanDelete returns true, the bubble setting is left unchanged and the delete
                // goes ahead.
                if (!((IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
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

                // The freshly loaded form data goes through the document and back to the form, so
                // the document decides what is displayed.
                var udo = (global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", (ObjectTypes)UDOTypes.Operation_Time_Recording) as IOperationTimeRecording);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_OperTimeRec are handled, matching the EnableEvent attribute
            // on the class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
