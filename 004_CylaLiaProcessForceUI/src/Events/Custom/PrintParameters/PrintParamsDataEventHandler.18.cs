/*
 * Handles SAP Business One data events for the print-parameters form type. HandleEvent admits only
 * that form type, and only the add-before override has a body, which freezes the form and then
 * unfreezes it; the other overrides are empty.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp adds logging to public instance members, which covers every override here.
    /// </summary>
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public | MulticastAttributes.Instance)]
    class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var f = businessObjectInfo.CurrentForm;
            try
            {
                f.Freeze(true);
            }
            catch (Exception ex)
            {
                // If freezing fails, the exception message is shown under this message key and the
                // bubble-event flag is cleared, so the before event asks SAP Business One to stop
                // the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Runs whether or not the freeze succeeded, so a failure does not leave the form
                // frozen.
                f.Freeze(false);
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
        /// Acts as a filter: only data events on forms of type "DORBEFEN_PrtParams" reach the
        /// overrides here, so every other form type passes through untouched.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
        }

       
    }
}
