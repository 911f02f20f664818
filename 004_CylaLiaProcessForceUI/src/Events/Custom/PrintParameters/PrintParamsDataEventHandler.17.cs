/*
 * Handles SAP Business One form data events for the print-parameters form type. HandleEvent
 * decides which events reach this handler. Only the before-add override has a body, which freezes
 * the form and then unfreezes it; the after-add, update and delete overrides are empty.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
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
                // A failure while freezing is reported with the exception message under a message
                // key, and SetBubbleEvent is then passed false, the only place this handler does
                // so.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                // Being in finally, Freeze(false) runs on both the success and the failure path.
                form.Freeze(false);
            }
        }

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
            // Only data events whose FormTypeEx is exactly "DORBEFEN_PrtParams" are handled; events
            // of every other form type are left to other handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
