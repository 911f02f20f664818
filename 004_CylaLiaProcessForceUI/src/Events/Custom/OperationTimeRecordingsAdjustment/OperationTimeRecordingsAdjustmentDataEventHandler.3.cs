/*
 * Handles data events on the operation time recording adjustment form. Update, delete and load
 * handlers each build a fresh adjustment document from the factory, fill it from the form, and let
 * it validate, post-process or write back to the form. No document is kept between calls, so each
 * event works only from what the form holds at that moment. Each handler freezes the form while it
 * works and unfreezes it in a finally block. Failures inside that block become a false bubble
 * result with the exception message, except in update-after, which rethrows.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// The same form type string is the one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
              
        }

        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Every add is answered with a false bubble flag; unlike update and delete, no
                // check on the document decides it.
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
         
        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        
       [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is read before the inner try, so a failure here skips the finally and
                // goes straight to the outer rethrow.
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(form);
                    // If LoadToFormBeforeUpdate returns false, the document's ErrorDescription is
                    // passed on as the reason; otherwise the update is allowed to bubble.
                    if (!(operationTimeRecordingAdjustment as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, operationTimeRecordingAdjustment.ErrorDescription);
                    else
                        SetBubbleEvent(true);

                }
                catch (Exception ex)
                {
                    // An exception while building or checking the document blocks the update and
                    // reports its message instead of throwing.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen after either
                    // outcome.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Here the form is looked up through the application's Forms collection by FormUID
                // rather than taken from CurrentForm.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    // After the update, the document is loaded from the form and AfterUpdate is
                    // given ActionSuccess, so it learns whether the update succeeded; then its
                    // values are written back to the form.
                    IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                    (operationTimeRecordingAdjustment as UDOBean).LoadFromForm(form);
                    (operationTimeRecordingAdjustment as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Marks the form with a "Load" value of "1".
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    { 
                        // If reading the "Load" data source throws, as when the form has no such
                        // source yet, it is created as a short number of size 5 and then set.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }

                }
                finally
                {
                    // This handler has no inner catch, so errors are rethrown by the outer block
                    // after the form is unfrozen.
                    form.Freeze(false);
                }

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created before the inner try, so a factory failure is rethrown
                // instead of becoming a bubble message.
                IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                try
                {
                    form.Freeze(true);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(form);

                    // Only a refusal from CanDelete changes the bubble flag; when deletion is
                    // allowed, nothing is set here.
                    if (!operationTimeRecordingAdjustment.CanDelete())
                        SetBubbleEvent(false, operationTimeRecordingAdjustment.ErrorDescription);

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
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // On load, the document reads the form and then writes itself back, so values
                    // it works out are shown at once.
                    IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(form);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
       public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OperTRecAdj" are handled; the data events above run for no
            // other form.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
