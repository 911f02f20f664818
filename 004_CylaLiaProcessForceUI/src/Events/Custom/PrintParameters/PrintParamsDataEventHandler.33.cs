/*
 * Handles data events for the print parameters form in the SAP Business One UI. The add-before
 * handler wraps its work in a form freeze and cancels the add with a status bar error if that step
 * throws. The other add, update and delete hooks do nothing.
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
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The exception text is the only argument passed to the
                // DORBEFEN_ProcessForceForm_AddError message.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                // Passing false stops the add from going ahead once the error is shown.
                SetBubbleEvent(false);
            }
            finally
            {
                // This runs on both the success and the error path, so the form is unfrozen either
                // way.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// These empty overrides let the remaining data events pass without extra work.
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
            // Only events from forms of type DORBEFEN_PrtParams reach the handlers above; events from
            // any other form are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
