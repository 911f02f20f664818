/*
 * Reacts to data-add events on forms of type CT_PC_OLGR: after a successful add, and only while
 * GetBubbleEvent reports true, it clicks the form item with UID "4" in code.
 */
using System;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

#pragma warning disable CS0169

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [Log]
    [CylaLia.Core.UI.Attributes.EnableEvent("CT_PC_OLGR")]
    class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
                businessObjectInfo.CurrentForm.Items.Item("4").Click();
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the same exact, case-sensitive form type check that OnFormDataAddAfter repeats.
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
        }
    }
}
