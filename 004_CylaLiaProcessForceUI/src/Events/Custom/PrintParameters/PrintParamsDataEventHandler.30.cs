/*
 * Reacts to data events on forms whose FormTypeEx is "DORBEFEN_PrtParams". Of its hooks, only the
 * before-add one has a body: it freezes and then unfreezes the form, and if that throws, it shows
 * an error and passes false to SetBubbleEvent.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally block always unfreezes the form, even after a failed freeze, so the
                // form is not left frozen.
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

        /// <summary>
        /// Filters which forms this handler serves, using an exact, case-sensitive comparison of
        /// the form type string.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
            
        }
    }
}
