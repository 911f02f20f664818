/*
 * After a record is added successfully on a form of type CT_PC_OLGR, and only while the bubble
 * flag is still set, it clicks the form's item "4". HandleEvent limits the handler to that form
 * type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [CatchException, EnableEvent("CT_PC_OLGR")]
    internal class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
        }
    }
}
