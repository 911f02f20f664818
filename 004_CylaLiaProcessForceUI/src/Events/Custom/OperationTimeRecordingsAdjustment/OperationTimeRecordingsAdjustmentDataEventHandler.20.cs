/*
 * Handles data events for forms of type DORBEFEN_OperTRecAdj and passes each one to an operation
 * time recording adjustment document created by UdoFactoryClass. Each handler builds a fresh
 * document, fills it from the form with LoadFromForm, and then validates the event, finishes it,
 * or writes the data back to the form. Adding a record through this form is always refused. Each
 * handler freezes the form while it works and unfreezes it in a finally block, so redraws resume
 * even after an error.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UIObjects;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsAdjustmentDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels every add with no message, so records can't be created through this form.
            SetBubbleEvent(false);
            return;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The document starts empty and takes all its data from the current form on
                    // the next line.
                    API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment oTRAdjustement = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OperationTimeRecordingsAdjustment);
                    (oTRAdjustement as UIUDOBean).LoadFromForm(form);
                    // A false result cancels the update and shows the document's ErrorDescription.
                    // A true result lets the update go through.
                    if (!(oTRAdjustement as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, oTRAdjustement.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception while loading or validating cancels the update and shows the
                    // exception text instead of letting the save go on.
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its FormUID through the application. The update is
                // already done here, and this handler has no inner catch, so a failure reaches the
                // caller.
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // After AfterUpdate gets the save result, LoadToForm writes the document's
                    // state back to the form.
                    form.Freeze(true);
                    var oTRAdjustement = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OperationTimeRecordingsAdjustment) as API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;
                    (oTRAdjustement as UDOBean).LoadFromForm(form);
                    (oTRAdjustement as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (oTRAdjustement as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Marks the form with Load = 1. If Item throws because the data source
                        // doesn't exist yet, the catch creates it and then sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // Creates it as a short number field with size 5.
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
                // The document is created before the form is frozen, so a failure here skips the
                // inner catch and is not turned into a cancelled delete.
                API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment oTRAdjustement = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OperationTimeRecordingsAdjustment);
                try
                {
                    form.Freeze(true);
                    (oTRAdjustement as UIUDOBean).LoadFromForm(form);
                    // Cancels the delete only when CanDelete returns false. Otherwise the bubble
                    // flag is left as it was.
                    if (!oTRAdjustement.CanDelete())
                        SetBubbleEvent(false, oTRAdjustement.ErrorDescription);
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
                    // Reads the loaded record from the form and writes it straight back, so the
                    // document's view of the record replaces what the form shows.
                    API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment oTRAdjustement = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OperationTimeRecordingsAdjustment);
                    (oTRAdjustement as UIUDOBean).LoadFromForm(form);
                    (oTRAdjustement as UIUDOBean).LoadToForm(form);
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
            // Runs the handlers only for this one form type and ignores events from all other
            // forms.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
