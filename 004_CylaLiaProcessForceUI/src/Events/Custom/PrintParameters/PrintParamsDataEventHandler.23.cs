/*
 * Handles data events for one form type: HandleEvent selects forms by FormTypeEx, and only the
 * add-before hook has a body, which freezes and then unfreezes the form and cancels the add if
 * that throws.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PrintParamsDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // If freezing throws, the exception message is passed as the argument of the
                // status-bar error, and SetBubbleEvent(false) cancels the add.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(
                    "DORBEFEN_ProcessForceForm_AddError",
                    new object[] { e.Message }
                );
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Runs whether or not freezing succeeded, so the form never stays frozen.
                form.Freeze(false);
            };
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            // Ordinal, case-sensitive comparison, so this handler returns true only for an exact
            // match.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }

    }
}
