/*
 * Handles SAP Business One UI events for forms of type "CT_PC_OCCT": it opens the form in add
 * mode, clicks item "4" on status changes, and accepts only events from that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Scheduling;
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
                // Switching to add mode before the load finishes means the form opens ready for a
                // new entry.
                oForm.Mode = BoFormMode.fm_ADD_MODE;
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                // The click happens only while the form is shown and item "4" is enabled;
                // otherwise nothing happens.
                if (form.Visible && form.Items.Item("4").Enabled)
                {
                    form.Items.Item("4").Click();
                }
            }
            catch (Exception ex)
            {

                // A bare throw passes the exception on with its original stack trace.
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The comparison is case-sensitive and ordinal, so any other form type returns
                // false and is left to other handlers.
                return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
            }
            catch (Exception ex)
            {

                throw;
            }
        }
    }
}
