/*
 * Attaches business-data event handling to forms of the "DORBEFEN_OperTRecAdj" type. Each handler
 * that touches the form freezes it, builds a fresh operation time recording adjustment document
 * through the factory, fills it from the form and lets it validate or refresh the form, then
 * unfreezes in a finally block. Vetoes go through SetBubbleEvent(false, message), using the
 * document's ErrorDescription or the caught exception's message, and no document outlives a single
 * event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    public class OperationTimeRecordingsAdjustmentDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Stops every add on these forms by refusing the event outright.
        /// </summary>
        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SetBubbleEvent(false);
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is frozen while the document reads and rewrites it, and the finally block
            // unfreezes it even when loading throws.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (doc as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeUpdate both writes to the form and reports whether the update
                // may go ahead; false cancels the save with the document's own error text.
                if (!(doc as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler finds the form through the application by its FormUID instead of using
            // CurrentForm.
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                // The document reloads the saved data, runs its post-update step with the save's
                // success flag and writes the result back to the form. With no catch here, an
                // exception still unfreezes the form but then propagates.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                (doc as UDOBean).LoadFromForm(form);
                (doc as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (doc as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when "Load" does not exist yet, so the catch creates it as a
                    // short-number source of size 5 and then sets it.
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

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created before the try, so a factory failure is not turned into a
            // cancelled delete.
            IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            try
            {
                form.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(form);
                // Cancels the delete when the document refuses it, passing on its error text.
                if (!doc.CanDelete())
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                    return;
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

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reloads the document from the loaded form and writes it back so the form shows
                // the document's view of the data.
                IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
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

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose extended type is "DORBEFEN_OperTRecAdj" reach these handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }
    }
}
