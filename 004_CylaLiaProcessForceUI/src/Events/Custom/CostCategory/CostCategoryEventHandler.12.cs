/*
 * Handles events for forms of type CT_PC_OCCT. Before such a form loads, it is stored in oForm and
 * put into add mode. On a form status change, the item with ID "4" is clicked, but only when the
 * form is visible and that item is enabled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Scheduling.Gantt.UI.Rest;
using CylaLia.ProcessForce.UI.Application.CostCategory.CostCategoryList;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                oForm = itemEvent.CurrentForm;
                // Setting the mode before load means the form comes up in add mode.
                oForm.Mode = BoFormMode.fm_ADD_MODE;
                return;

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                // Both conditions must hold for the click; otherwise the status change passes with
                // no action.
                if (form.Visible && form.Items.Item("4").Enabled)
                {
                    form.Items.Item("4").Click(BoCellClickType.ct_Regular);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Equals is an ordinal, case-sensitive comparison, so only the exact type string
                // is handled.
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
