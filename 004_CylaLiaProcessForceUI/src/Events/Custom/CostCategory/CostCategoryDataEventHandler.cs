/*
 * After a record is added on a form whose FormTypeEx is "CT_PC_OCCT", performs a regular click on
 * that form's item "4"; HandleEvent limits which data events this handler accepts to that same
 * form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [LogAspect]
    [EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The click happens only when the add succeeded and GetBubbleEvent() returns true; a
            // failed add leaves the form untouched.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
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
