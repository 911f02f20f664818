/*
 * Responds to data-add events on CT_PC_OCCT forms: HandleEvent limits the handler to that form
 * type, and after an add it presses item "4" on the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The click happens only when the add succeeded and GetBubbleEvent returns true, so a
            // failed add leaves the form as it is.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess &&
                GetBubbleEvent())
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
