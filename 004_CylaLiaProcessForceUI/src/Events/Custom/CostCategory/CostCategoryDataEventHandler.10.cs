/*
 * Reacts to data-add events on the CT_PC_OCCT form: once an add has succeeded, it simulates a
 * regular click on item "4" of that same form. HandleEvent returns true only for events from that
 * form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostCategory;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent(SourceFormType: "CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The click fires only when the form type matches, the add succeeded and
            // GetBubbleEvent() returns true, so a failed add leaves the form untouched.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" &&
                businessObjectInfo.ActionSuccess &&
                GetBubbleEvent()
                )
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
            return result;
        }
    }
}
