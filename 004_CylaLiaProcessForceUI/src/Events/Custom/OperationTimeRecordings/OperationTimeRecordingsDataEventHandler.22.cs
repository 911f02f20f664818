/*
 * Handles data events of the operation time recording form in the SAP Business One UI. Each
 * handler freezes the form and releases the freeze in finally. It then creates a fresh document
 * from the factory, fills it from the form with LoadFromForm, and validates, post-processes or
 * redisplays it. A refusal is reported by calling SetBubbleEvent with false and a message taken
 * from the document's ErrorDescription or from a caught exception. HandleEvent limits all of this
 * to one form type.
 */
using System;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base()
        { }

        /// <summary>
        /// Always passes false without looking at the form, so an add through this form is refused
        /// every time.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.SetBubbleEvent(false);
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Do nothing
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Every handler creates its own document with an empty string as first argument;
                // nothing is kept between events, so each event reads the form anew.
                IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tDORBEFEN_OperTimeRec) as IOperationTimeRecording;

                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeUpdate returns false, the update is refused with the
                // document's ErrorDescription; otherwise it is explicitly allowed with true.
                if (!(operationTimeRecording as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one looks the form up by FormUID through the
            // application instead of using CurrentForm.
            SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so an exception from the document calls goes on to the
            // caller once the freeze is released.
            try
            {
                form.Freeze(true);
                // AfterUpdate gets ActionSuccess, so it learns whether the update itself
                // succeeded, and LoadToForm then shows the result on the form.
                IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tDORBEFEN_OperTimeRec) as IOperationTimeRecording;
                (operationTimeRecording as UDOBean).LoadFromForm(form);

                (operationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (operationTimeRecording as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" user data source doesn't exist yet; the catch
                    // then adds it as a short number of length 5 and sets it, so it holds "1"
                    // either way.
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // This call is made before the try, so a failure in the factory isn't turned into a
            // bubble-event message.
            IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tDORBEFEN_OperTimeRec) as IOperationTimeRecording;
            try
            {
                form.Freeze(true);
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, no SetBubbleEvent call is made, and the event keeps
                // whatever outcome it already had.
                if (!operationTimeRecording.CanDelete())
                {
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is filled from the freshly loaded form and written straight back,
                // so LoadToForm refreshes what the form shows.
                IOperationTimeRecording operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.tDORBEFEN_OperTimeRec) as IOperationTimeRecording;
                ((UIUDOBean)operationTimeRecording).LoadFromForm(form);
                ((UIUDOBean)operationTimeRecording).LoadToForm(form);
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
            // Handles only forms whose FormTypeEx is exactly "DORBEFEN_OperTimeRec". The comparison
            // is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
