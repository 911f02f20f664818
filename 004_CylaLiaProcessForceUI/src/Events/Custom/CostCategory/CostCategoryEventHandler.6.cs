/*
 * Handles UI events for forms of type "CT_PC_OCCT", opening each loading form in add mode and, on
 * status changes, clicking item "4" when allowed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Constants.udo;
using CylaLia.ProcessForce.API.Items.udo.JobType.View;
using CylaLia.ProcessForce.API.JobReservaitons;
using CylaLia.ProcessForce.UI.Events.Custom.CostCategory.Managers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    internal class CostCategoryEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                // Switching to add mode before the load completes makes the form open for entering
                // a new record.
                oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // This local shadows the oForm field, so the field is not updated here.
                SAPbouiCOM.Form oForm = menuEvent.CurrentForm;
                // The click only happens on a visible form whose item "4" is enabled.
                if (oForm.Visible && oForm.Items.Item("4").Enabled)
                {
                    oForm.Items.Item("4").Click(BoCellClickType.ct_Regular);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Ordinal, case-sensitive match; a null FormTypeEx throws, and the catch rethrows
                // it unchanged.
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
