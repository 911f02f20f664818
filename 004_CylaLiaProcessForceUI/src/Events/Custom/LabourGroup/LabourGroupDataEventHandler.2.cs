/*
 * Clicks item "4" on a CT_PC_OLGR form after a successful data add, with HandleEvent limiting this
 * handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A failed add, another form type, or GetBubbleEvent() returning false skips the
            // click.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
                businessObjectInfo.CurrentForm.Items.Item("4").Click();
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
        }
    }
}
