/*
 * Reacts to records being added on forms of type CT_PC_OCCT: once an add succeeds, it presses the
 * form's item "4" from code. HandleEvent admits only events from that form type, and
 * OnFormDataAddAfter checks the type again, along with the success flag and the bubble state,
 * before it clicks.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.BusinessLogic.Cache.Tables;
using CylaLia.ProcessForce.BusinessLogic.CostAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ShowCostedRoute;
using SAPbobsCOM;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Descriptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // All three conditions must hold, so a failed add or a false GetBubbleEvent()
                // leaves the form untouched.
                if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
                {
                    businessObjectInfo.CurrentForm.Items.Item("4").Click();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var result = businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
                return result;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
