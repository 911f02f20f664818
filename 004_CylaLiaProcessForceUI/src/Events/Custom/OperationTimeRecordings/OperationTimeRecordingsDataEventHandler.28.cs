/*
 * Handles SAP Business One form data events for the form type "DORBEFEN_OperTimeRec" by routing
 * them through an operation time recording document object. HandleEvent decides whether an event
 * belongs here. Each handler creates a fresh document from the factory, fills it from the form
 * with LoadFromForm, and then validates it, finishes the update or writes it back to the form.
 * Before-events report through SetBubbleEvent whether the action may go on, passing the document's
 * or the exception's error text. The form is frozen while this runs and unfrozen in a finally
 * block.
 */
using System;
using CylaLia.Core.DB;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
    {
        public OperationTimeRecordingsDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Adding is refused every time: bubbling is set to false with no message, so an add
            // from this form stops here.
            SetBubbleEvent(false);
            return;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            try
            {
                frm.Freeze(true);
                // The handler keeps no document between events, so each event builds a new one and
                // must load it from the form before any check.
                var UDO = Factory.UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.udoOperationTimeRecording) as IOperationTimeRecording;
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                // A false result blocks the update and shows the document's ErrorDescription; a
                // true result lets it proceed.
                if (!(UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, UDO.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception while loading or checking also blocks the update and shows the
                // exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm;

            // The form is fetched by FormUID through the application, while the other handlers use
            // CurrentForm.
            frm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                frm.Freeze(true);
                var UDObject = Factory.UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.udoOperationTimeRecording) as IOperationTimeRecording;
                var activeForm = frm;
                (UDObject as CylaLia.ProcessForce.API.Core.UDOBean).LoadFromForm(activeForm);
                (UDObject as CylaLia.ProcessForce.API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (UDObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(activeForm);
                // If Item throws, for example because no "Load" source exists yet, the source is
                // added as a short number of size 5 and then set to "1".
                try
                {
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm;

            frm = businessObjectInfo.CurrentForm;
            var UDO = Factory.UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.udoOperationTimeRecording) as IOperationTimeRecording;
            try
            {
                frm.Freeze(true);
                (UDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                // Only a failed CanDelete blocks the delete; a passing check leaves the bubble
                // setting unchanged.
                if (!UDO.CanDelete())
                    SetBubbleEvent(false, UDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm;

            frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                var UDObject = Factory.UdoFactoryClass.CreateDocument("", ProcessForce.API.Core.ObjectTypes.udoOperationTimeRecording) as IOperationTimeRecording;
                (UDObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                (UDObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals here is ordinal and case-sensitive, so only an exact match of the form
            // type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }
    }
}
