/*
 * Handles SAP Business One data events for one form type, chosen by HandleEvent. Only the
 * before-add event does anything: it freezes the form and then unfreezes it, and if freezing
 * throws it shows an error and cancels the add.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [Log]
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Clearing the bubble flag cancels the add; the finally block still unfreezes the
                // form before the method returns.
                base.SetBubbleEvent(false);
                return;
            }
            finally
            {
                // Runs whether or not Freeze(true) threw, so a failed freeze still gets the
                // unfreeze call.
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
            // The match is exact and case-sensitive; any other form type returns false.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
            return result;
        }
    }
}
