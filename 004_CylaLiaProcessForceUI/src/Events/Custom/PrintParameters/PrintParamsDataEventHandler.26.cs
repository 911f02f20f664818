/*
 * Handles data events for one form type: HandleEvent accepts only forms whose FormTypeEx matches,
 * and of the overridden add, update and delete hooks, only the before-add hook has a body, which
 * freezes and then unfreezes the form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // If freezing throws, the exception message is shown on the status bar and
                // SetBubbleEvent(false) is called.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally block runs whether or not Freeze(true) threw.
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
            // String == is an ordinal, case-sensitive comparison, so any other spelling or form
            // type returns false.
            var itemUID = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
            return itemUID;
        }
    }
}
