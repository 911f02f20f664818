/*
 * Reacts to data events on form type CT_PC_OLGR: HandleEvent admits only that form, and after an
 * add, item 4 on the same form receives a regular click.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // All three checks must pass, so a failed add or a cleared bubble event leaves the
            // form untouched.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR"
                && businessObjectInfo.ActionSuccess
                && GetBubbleEvent())
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool isDocumentForm = businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
            return isDocumentForm;
        }
    }
}
