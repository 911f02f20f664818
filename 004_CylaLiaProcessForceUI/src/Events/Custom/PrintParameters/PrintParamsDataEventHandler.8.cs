/*
 * Handles data events for forms of type DORBEFEN_PrtParams, which HandleEvent selects. Only the
 * add-before hook does work: it freezes the form and reports any failure to the status bar. The
 * other hooks have empty bodies.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [Log]
    class PrintParamsDataEventHandler : ApplicationDataEvent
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
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // If freezing throws, the message is shown under the add-error key and the bubble
                // flag is set to false.
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on both paths, so the form is unfrozen even after an exception.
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
            // String == is an ordinal, case-sensitive match, so a form type that differs only in
            // case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }
    }
}
