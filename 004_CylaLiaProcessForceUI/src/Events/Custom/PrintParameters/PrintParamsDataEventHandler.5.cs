/*
 * Reacts to SAP Business One form data events for the print parameters form type; only the
 * before-add hook does work, freezing the form and, if that throws, showing an error and calling
 * SetBubbleEvent(false), while the other hooks are empty.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The finally block unfreezes the form whether or not the freeze throws.
            try { form.Freeze(true); }
            catch (Exception e) { StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message); SetBubbleEvent(false); }
            finally { form.Freeze(false); }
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
            // This is an exact, case-sensitive comparison, so any other FormTypeEx returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
