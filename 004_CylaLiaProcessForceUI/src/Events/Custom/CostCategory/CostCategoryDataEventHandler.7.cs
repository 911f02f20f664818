/*
 * After a successful add on a CT_PC_OCCT form, clicks item "4" on that form with a regular click,
 * but only when GetBubbleEvent returns true; HandleEvent limits dispatch to that form type.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type is checked again here, and a failed add (ActionSuccess false) leaves
            // the form untouched.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess)
            {
                if (GetBubbleEvent())
                    businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
