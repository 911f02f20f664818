/*
 * After a record is added on the form type "CT_PC_OCCT", clicks the form's item "4"; HandleEvent
 * limits which events reach this handler.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [Core.UI.Attributes.EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form type is checked again here, and the click happens only when the add
                // succeeded and GetBubbleEvent returns true.
                if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess &&
                    GetBubbleEvent())
                {
                    businessObjectInfo.CurrentForm.Items.Item("4").Click();
                }
            }
            catch (System.Exception e)
            {
                // A bare throw passes the exception on with its original stack trace.
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The match is case-sensitive, so only events whose FormTypeEx is exactly "CT_PC_OCCT"
            // are handled.
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
