/*
 * Reacts to data events on forms whose type is "CT_PC_OCCT": after a record is added successfully,
 * it clicks item "4" on that same form, and HandleEvent limits the handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UDOs;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The click happens only if the form type matches, the add succeeded and
            // GetBubbleEvent returns true; otherwise the method returns without doing anything.
            if (!(businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && GetBubbleEvent()))
            {
                return;
            }
            businessObjectInfo.CurrentForm.Items.Item("4").Click(SAPbouiCOM.BoCellClickType.ct_Regular);

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }

    }
}
