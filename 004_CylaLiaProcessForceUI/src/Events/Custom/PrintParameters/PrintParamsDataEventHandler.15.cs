/*
 * Handles SAP Business One form data events for the print-parameters form. HandleEvent admits only
 * that form type, and only the before-add hook does any work: it freezes the form and then
 * unfreezes it. If that fails, the error is shown on the status bar and the event's bubble flag is
 * cleared.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Filters;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [Log]
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on both the success and the failure path, so the freeze set in the try
                // block is always undone.
                form.Freeze(false);
            }
        }
        /// <summary>
        /// The remaining data hooks are empty overrides and do nothing for this form.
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
            // Uses an exact, case-sensitive string comparison, so any other form type returns
            // false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }

        public PrintParamsDataEventHandler()
        {
        }
    }
}
