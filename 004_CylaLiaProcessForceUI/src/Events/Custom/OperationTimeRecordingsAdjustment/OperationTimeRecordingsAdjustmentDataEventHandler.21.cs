/*
 * Handles SAP Business One data events for the "DORBEFEN_OperTRecAdj" form, which HandleEvent
 * alone admits: adds are refused, updates and deletes are checked first, and after an update or a
 * load the form is refreshed. Each handler builds a fresh document bean from the UDO factory,
 * copies the form's data into it with LoadFromForm, then validates, runs update logic or writes
 * the bean back to the form. No state is kept between events. Forms are frozen during the work and
 * unfrozen in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// Registers this handler for data events of the "DORBEFEN_OperTRecAdj" form type, matching the
    /// check in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler
        : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        { }

        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Every add through this form is cancelled: passing false stops the event, and no
                // message is given.
                SetBubbleEvent(false);
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new bean per event, so nothing from an earlier event carries over.
                    IOperationTimeRecordingAdjustment documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                    (documentBean as UIUDOBean).LoadFromForm(form);
                    // A false result from the pre-update step cancels the update, and the bean's
                    // ErrorDescription is passed along as the reason.
                    if (!(documentBean as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, documentBean.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception in the inner block also cancels the update, showing its
                    // message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when a step above
                    // throws.
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Here the form is found through the application's Forms collection by FormUID,
                // not through CurrentForm.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    // Order matters: the bean is filled from the form, AfterUpdate gets whether
                    // the save succeeded, and only then is the bean's state written back to the
                    // form.
                    var documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                    (documentBean as UDOBean).LoadFromForm(form);
                    (documentBean as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (documentBean as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Sets the "Load" user data source to "1"; if reading it throws, for
                        // example because the source is not on the form yet, the catch adds it and
                        // sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1"; ;
                    }
                    catch
                    {
                        // Created as a short number of length 5, then given the same value as the
                        // try block.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    // Unlike the before handlers, this method has no inner catch, so errors reach
                    // the outer catch and are rethrown.
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The bean is created outside the inner try, so a factory failure is rethrown
                // rather than cancelling the delete.
                IOperationTimeRecordingAdjustment documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                try
                {
                    form.Freeze(true);
                    (documentBean as UIUDOBean).LoadFromForm(form);
                    // The delete goes ahead unless CanDelete returns false; the bubble flag is
                    // left as it was otherwise.
                    if (!documentBean.CanDelete())
                    {
                        SetBubbleEvent(false, documentBean.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Loading refreshes the form by passing its data through the bean and back; a
                    // failure cancels the event with the exception message.
                    IOperationTimeRecordingAdjustment documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                    (documentBean as UIUDOBean).LoadFromForm(form);
                    (documentBean as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Equals here is a case-sensitive comparison to the same form type as the
                // attribute; a null FormTypeEx throws, and the catch rethrows it.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
