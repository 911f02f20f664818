/*
 * Handles SAP Business One data events for the print-parameters form type, and acts only before a
 * record is added; the other add, update and delete hooks do nothing.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read once so that the finally block unfreezes the same form that was
            // frozen.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message argument, and a false bubble flag is
                // the SAP Business One way to veto a before-add event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                base.SetBubbleEvent(false);
            }
            finally
            {
                // This runs on both paths, so the form is never left frozen, even when freezing
                // threw.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// These overrides are empty, so these events pass through with no action.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_PrtParams" reach the overrides below; events for every
            // other form type are ignored by this handler.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams");
        }
    }
}
