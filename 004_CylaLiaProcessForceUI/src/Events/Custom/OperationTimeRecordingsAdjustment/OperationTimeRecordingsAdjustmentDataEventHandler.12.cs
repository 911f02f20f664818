/*
 * Handles add, update, delete and load data events for the "DORBEFEN_OperTRecAdj" form by building
 * a fresh operation time recording adjustment document from the factory on each event and filling
 * it from the form. Add-before turns bubbling off with no condition checked. Update-before and
 * delete-before ask the document to check itself and set bubbling to false with its error text
 * when a check fails. Update-after and load-after write the document back to the form. The methods
 * keep no state of their own; update-after only marks the form through its "Load" user data
 * source.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core.UDOForm;
    using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
    using System;

    /// <summary>
    /// Registers this handler for data events of the "DORBEFEN_OperTRecAdj" form type.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Bubbling is set to false on every add, whatever the form holds.
                this.SetBubbleEvent(false);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from CurrentForm here, while update-after looks it up by FormUID.
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the document reads and writes it; the finally
                    // block unfreezes it whether or not an exception is thrown.
                    form.Freeze(true);
                    // A new document is created on every event, so nothing carries over from an
                    // earlier event.
                    IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeUpdate decides the outcome: false sets bubbling to false
                    // with the document's error description, and true sets bubbling to true
                    // explicitly.
                    if (!(operationTimeRecordingAdjustment as UIUDOBean).LoadToFormBeforeUpdate(form))
                        this.SetBubbleEvent(false, operationTimeRecordingAdjustment.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception from the factory or the document is turned into a false bubble
                    // setting with its message rather than rethrown.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    // AfterUpdate receives ActionSuccess, so the document can tell a successful
                    // update from a failed one before the form is refreshed.
                    var operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                    (operationTimeRecordingAdjustment as UDOBean).LoadFromForm(form);
                    (operationTimeRecordingAdjustment as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // If Item throws, which is taken to mean that "Load" does not exist yet,
                        // the catch adds it as a short number of size 5 and sets it to "1". An
                        // exception in the catch itself reaches the outer rethrow.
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // by the outer catch instead of setting bubbling to false.
                IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
                try
                {
                    form.Freeze(true);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(form);

                    // Bubbling is changed only when CanDelete returns false; otherwise it is left
                    // as it was.
                    if (!operationTimeRecordingAdjustment.CanDelete())
                        this.SetBubbleEvent(false, operationTimeRecordingAdjustment.ErrorDescription);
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // After a load, the document reads the loaded values and writes its own view
                    // of them back to the form; any exception sets bubbling to false with its
                    // message.
                    IOperationTimeRecordingAdjustment operationTimeRecordingAdjustment = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadFromForm(form);
                    (operationTimeRecordingAdjustment as UIUDOBean).LoadToForm(form);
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
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// A null FormTypeEx would raise a NullReferenceException, which the catch rethrows.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx is "DORBEFEN_OperTRecAdj" are handled; the comparison
                // is exact and case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
