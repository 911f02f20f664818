/*
 * Handles SAP Business One data events for forms of type DORBEFEN_PrtParams; only the before-add
 * event does work, while the after-add, update and delete overrides are empty.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [Log]
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler() : base()
        {
        }

        /// <summary>
        /// If freezing throws, the error is shown under its message key with the exception text and
        /// SetBubbleEvent(false) is called; the finally block still unfreezes the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message });
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        { }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        { }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison on FormTypeEx; every other form type yields false.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams");
        }
    }
}
