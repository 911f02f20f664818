/*
 * After a record is added on a CT_PC_OCCT form, the handler programmatically clicks that form's
 * item "4" with a regular click. HandleEvent limits the handler to that form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.FormEvents;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Accounting.CostAccounting.Calculations;
using CylaLia.ProcessForce.UI.Events.Standard;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Controls = CylaLia.ProcessForce.UI.Forms.Custom.CostCategory.CostCategoryForm.Controls;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The click happens only if the add succeeded and GetBubbleEvent returns true. The
            // form type is checked here as well, so the click is limited to CT_PC_OCCT forms.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is case-sensitive and throws if FormTypeEx is null.
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }


    }
}
