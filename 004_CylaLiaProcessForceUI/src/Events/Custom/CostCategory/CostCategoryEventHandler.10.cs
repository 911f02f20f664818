/*
 * Handles SAP Business One events for forms of type "CT_PC_OCCT", opening each in add mode and
 * clicking item "4" once the form is visible and that item is enabled.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            oForm = itemEvent.CurrentForm;
            oForm.Mode = BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form oForm = menuEvent.CurrentForm;
            // Both checks guard the click, so it fires only on a shown form with item "4" enabled.
            if(oForm.Visible && oForm.Items.Item("4").Enabled)
            oForm.Items.Item("4").Click();
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Filters item events by form type, so the overrides above act only on this form type.
            return (itemEvent.FormTypeEx.Equals("CT_PC_OCCT"));
        }
    }
}
