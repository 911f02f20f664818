/*
 * Handles SAP Business One form data events, but HandleEvent accepts only forms whose FormTypeEx
 * is DORBEFEN_PrtParams. Of the overrides, only the before-add step does any work; the others are
 * empty.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PrintParamsDataEventHandler() { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form form = default;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing; the finally block unfreezes it even when
                // Freeze throws.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // When Freeze fails, the exception text is reported under the
                // DORBEFEN_ProcessForceForm_AddError message key and the bubble flag is cleared.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message.ToString());
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive string comparison, so any other form type returns
            // false.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams");
        }
    }
}
