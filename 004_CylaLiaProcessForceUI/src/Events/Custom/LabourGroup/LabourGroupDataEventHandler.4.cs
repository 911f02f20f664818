/*
 * Reacts to a successful data add on a CT_PC_OLGR form by clicking that form's item "4", and
 * HandleEvent limits this handler to that form type.
 */
using System;

using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent(CylaLia.ProcessForce.UI.UIManager.CT_PC_OLGR)]
    class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The click happens only when the add succeeded and GetBubbleEvent returns true, so a
            // failed add leaves the form untouched.
            if (businessObjectInfo.FormTypeEx == CylaLia.ProcessForce.UI.UIManager.CT_PC_OLGR && businessObjectInfo.ActionSuccess && this.GetBubbleEvent())
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click();
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals(ProcessForce.UI.UIManager.CT_PC_OLGR);
        }
    }
}
