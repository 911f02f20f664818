/*
 * Handles data events of the operation time recording adjustment form. Each handler builds a new
 * document from the factory, reads the form into it, and then uses the document's verdict or its
 * reload of the form to decide whether the client goes on. Adds are always refused. Updates and
 * deletes are checked by the document before they run. After an update or a load, the document's
 * state is written back to the form. Each handler freezes the form while it works.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using NLog;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// This is the same string that HandleEvent compares against, so keep the two in step.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler: ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler() 
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // No message is given, so every add through this form is cancelled without
                // explanation.
                SetBubbleEvent(false);
            }
            catch (Exception exception)
            {
                // A bare throw rethrows and keeps the original stack trace.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops redraws while fields are read and written. The finally block
                    // unfreezes the form even after an error, so it never stays frozen.
                    form.Freeze(true);
                    // A new document is made for each event, so no state carries over between
                    // events.
                    IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                    document.LoadFromForm(form);
                    // A false result vetoes the update and shows the document's ErrorDescription.
                    // A true result lets it proceed.
                    if (!document.LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else {
                        SetBubbleEvent(true);
                    }
                }
                catch(Exception ex)
                {
                    // Any failure while loading or checking becomes a blocked update carrying the
                    // exception text, rather than an exception.
                    SetBubbleEvent(false,ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler gets the form through the application by FormUID, not through
                // CurrentForm.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    form.Freeze(true);
                    // This handler has no inner catch, so an exception here, such as a null result
                    // from the as cast, propagates after the finally block unfreezes the form.
                    IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as
                      IOperationTimeRecordingAdjustment;
                    document.LoadFromForm(form);
                    // ActionSuccess tells AfterUpdate whether the update went through. LoadToForm
                    // then writes the resulting state back.
                    document.AfterUpdate(businessObjectInfo.ActionSuccess);
                    document.LoadToForm(form);

                    try
                    {
                        // Item throws when "Load" does not exist yet. The catch creates it as a
                        // short number of length 5 and sets it. So the first update on an opened
                        // form creates the source, and later updates only set it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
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
            catch (Exception exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // The document is created outside the inner try, so a factory failure propagates
                // instead of becoming a blocked delete.
                IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);

                try
                {
                    form.Freeze(true);
                    document.LoadFromForm(form);
                    // When CanDelete is true, the bubble flag is left alone and the delete
                    // proceeds.
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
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
            catch (Exception exception)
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
                    IOperationTimeRecordingAdjustment document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);

                    // Reading the form and writing it back refreshes the fields from the
                    // document's view of the loaded record.
                    document.LoadFromForm(form);
                    document.LoadToForm(form);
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
            catch (Exception exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // Only forms of type DORBEFEN_OperTRecAdj reach these handlers; the comparison is exact
            // and case-sensitive.
            bool isCorrectFormType = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
            
            // Returning true is what lets the handlers above run for this event.
            return isCorrectFormType;
        }




    }
}
