/*
 * Handles data events for forms of type CT_PC_OLGR: after data is added to such a form, it clicks
 * that form's item "4".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // All three conditions must hold: a failed add, a different form type or
            // GetBubbleEvent() returning false leaves the form untouched.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
                businessObjectInfo.CurrentForm.Items.Item("4").Click();
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
        }
    }
}
