/*
 * After a record is added on a CT_PC_OCCT form, simulates a regular click on form item "4", but
 * only when the add succeeded and GetBubbleEvent returns true. HandleEvent limits handling to that
 * form type, and OnFormDataAddAfter checks it again before acting.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        [LogMethod, MethodExecutionTrace]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT")
                {
                    // Both conditions must hold, so a failed add leaves the form untouched.
                    if (businessObjectInfo.ActionSuccess && GetBubbleEvent())
                    {
                        businessObjectInfo.CurrentForm.Items.Item("4").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    }
                }
                
            }
            catch (Exception)
            {
                // Rethrows unchanged, so the caller gets the original stack trace.
                throw;
            }

        }
        [LogMethod, MethodExecutionTrace]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
