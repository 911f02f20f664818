/*
 * Reacts to data events on forms of type "CT_PC_OLGR": after a successful add, it clicks item "4"
 * on that same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clicks only when the add succeeded and GetBubbleEvent returns true, so a failed or
            // blocked add leaves the form alone.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
        }
    }
}
