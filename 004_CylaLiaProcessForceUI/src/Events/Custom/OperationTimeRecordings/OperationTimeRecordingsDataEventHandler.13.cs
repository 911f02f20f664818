/*
 * Responds to SAP Business One data events (add, update, delete and load) on the
 * "DORBEFEN_OperTimeRec" form, and HandleEvent filters out events from any other form type. Each
 * handler that does work builds a new operation time recording document from the factory and fills
 * it from the form. It then either checks the document or writes it back to the form. Failures are
 * reported through SetBubbleEvent, using the document's ErrorDescription or the exception message.
 * No state is kept between events, and the form is frozen while a handler works and unfrozen in a
 * finally block.
 */
using System;
using System.Windows.Forms;

using CylaLia.Core.BackgroundProcesses;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.Infrastructure;
using CylaLia.ProcessForce.TimeRecordings;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Handles data events only for forms whose FormTypeEx is "DORBEFEN_OperTimeRec" (see
    /// HandleEvent); every other form is left to other handlers.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler()
        {
        }

        [LogExtreme]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Every add attempt gets a false bubble flag with no message, so the form never
            // carries out an add. The add-after handler below does nothing.
            SetBubbleEvent(false);
        }

        [LogExtreme]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [LogExtreme]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while fields are read and written. The
                // finally block unfreezes it even after an exception, so it never stays frozen.
                form.Freeze(true);
               
                var operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_PF_OperTimeRec) as IOperationTimeRecording;
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);

                // When LoadToFormBeforeUpdate returns false, the update is stopped and the
                // document's ErrorDescription is shown. When it returns true, the update is
                // allowed to go on.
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
                // Any exception from the factory or the loading steps becomes a refusal carrying
                // the exception message, instead of being thrown further.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogExtreme]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler finds the form through the application's Forms collection by FormUID,
            // while the other handlers use CurrentForm.
            SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // ActionSuccess is passed to AfterUpdate, so the document is told whether the
                // update succeeded before it is written back to the form.
                var operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_PF_OperTimeRec) as IOperationTimeRecording;
                (operationTimeRecording as UDOBean).LoadFromForm(form);
                (operationTimeRecording as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (operationTimeRecording as UIUDOBean).LoadToForm(form);
                try
                {
                    // If the "Load" user data source does not exist, Item throws. The catch then
                    // adds it as a short number of length 5 and sets it to "1" again.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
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

        [LogExtreme]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so an exception from the factory here is not
            // caught or turned into a bubble message.
            var operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_PF_OperTimeRec) as IOperationTimeRecording;

            try
            {
                form.Freeze(true);
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                // If CanDelete returns true, SetBubbleEvent is not called at all.
                if(!operationTimeRecording.CanDelete())
                    SetBubbleEvent(false, operationTimeRecording.ErrorDescription);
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

        [LogExtreme]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
               
               
                // After a load, the document is read from the form and written straight back,
                // which refreshes the form from the document's view of the data.
                var operationTimeRecording = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ID_PF_OperTimeRec) as IOperationTimeRecording;

            
                (operationTimeRecording as UIUDOBean).LoadFromForm(form);
                (operationTimeRecording as UIUDOBean).LoadToForm(form);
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

        [LogExtreme]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals here is an exact, case-sensitive ordinal match. A null FormTypeEx
            // would throw instead of returning false.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
