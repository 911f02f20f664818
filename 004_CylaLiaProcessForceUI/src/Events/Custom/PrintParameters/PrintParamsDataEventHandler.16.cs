/*
 * Handles SAP Business One form data events for a single form type: HandleEvent decides whether
 * the handler applies, and only the add-before hook does any work. That hook freezes the form and
 * unfreezes it in the finally block. The update, delete and add-after hooks are empty, so those
 * events pass through unchanged.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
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
            {
                Form tmpForm = businessObjectInfo.CurrentForm;
                {
                    try
                    {
                        // Freeze(true) is the only call inside try, so a failure here is the only
                        // case that cancels the add.
                        tmpForm.Freeze(true);
                    }
                    catch (Exception exc)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                        // Setting BubbleEvent to false in a before-event stops the add from going
                        // ahead after the error message is shown.
                        base.SetBubbleEvent(false);
                    }
                    finally
                    {
                        // This runs whether or not freezing failed, so the form is not left
                        // frozen.
                        tmpForm.Freeze(false);
                    }
                }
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
            // Only data events from forms whose FormTypeEx is exactly "DORBEFEN_PrtParams" reach this
            // handler; the comparison is ordinal and case-sensitive.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
            return result;
        }
    }
}
