/*
 * Handles data events for the operation time recording adjustment form by passing each add,
 * update, delete and load through a document object built by UdoFactoryClass. Each handler freezes
 * the form, creates a new document, and copies the form's values into it with LoadFromForm. It
 * then either runs a check (LoadToFormBeforeUpdate, CanDelete) or writes values back with
 * LoadToForm. A failed check or a caught exception calls SetBubbleEvent(false, ...) with a
 * message, and the freeze is released in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbouiCOM;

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
            // Cancels every add without building or checking a document, so OnFormDataAddAfter has
            // nothing to do.
            this.SetBubbleEvent(false);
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
                // A new document is made for each event and no state is kept between handlers, so
                // each handler must load it from the form before using it.
                IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (document as UIUDOBean).LoadFromForm(form);
                // A false result blocks the update and reports the document's ErrorDescription; a
                // true result lets the update go ahead.
                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, document.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            // Unlike the other handlers, this one gets the form from the application by FormUID
            // instead of using CurrentForm.
            form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);

            // There is no catch block, so exceptions propagate once the freeze is released instead
            // of being reported through SetBubbleEvent.
            try
            {
                form.Freeze(true);

                // The order is load from the form, run AfterUpdate with the update's success flag,
                // then write the result back to the form.
                var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (document as UDOBean).LoadFromForm(form);
                (document as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (document as UIUDOBean).LoadToForm(form);

                // If reading the "Load" user data source throws, the source is added as a short
                // number of size 5 and then set to "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception)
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

            // The document is created before the try block, so an exception here is not caught and
            // the form has not been frozen yet.
            IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);

            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, no SetBubbleEvent call is made here.
                if (!document.CanDelete())
                {
                    this.SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (System.Exception ex)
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
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Copies the loaded form values into the document and writes them back, so the
                // form is refreshed through the document's LoadToForm.
                IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OperTRecAdj" reach the handlers above; every other form
            // type is ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
