/*
 * Reacts to a successful data add on forms of type CT_PC_OCCT by clicking item "4" on that form.
 * HandleEvent filters events by form type, and OnFormDataAddAfter checks the type again, then
 * whether the add succeeded and what GetBubbleEvent returns, before it clicks.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        [LogException(LogLevel.Warning)]
        [Log(AttributeExclude = true)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT")
                {
                    // A failed add leaves the form as it is, so nothing is clicked.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        if (GetBubbleEvent())
                        {
                            businessObjectInfo.CurrentForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogException(LogLevel.Warning)]
        [Log(AttributeExclude = true)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is case-sensitive, so a form type that differs only in letter case is not
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }
}
