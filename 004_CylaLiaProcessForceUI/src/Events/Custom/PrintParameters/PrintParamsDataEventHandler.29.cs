/*
 * Reacts to SAP Business One data events for forms that HandleEvent accepts. Of the add, update
 * and delete hooks, only the before-add hook does any work: it freezes and then unfreezes the
 * form, and reports any failure in that freeze on the status bar.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremeRecordBuilder(TransactionSignal = true, NarrationFormat = "Method invoked: {MethodName}.\r\nParameters:\r\n{MethodParameters}.\r\nReturned value: {Result}", MachineName = true)]
    [ExtremeTrace]
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Only the freeze call is inside the try, so only an exception from Freeze(true)
            // reaches the catch.
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Passing false sets the base class's bubble-event flag to report the failure.
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs whether or not the freeze succeeded, so a successful freeze is released
                // before the hook returns.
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
            // Only forms of type "DORBEFEN_PrtParams" are handled; data events from every other form
            // are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
