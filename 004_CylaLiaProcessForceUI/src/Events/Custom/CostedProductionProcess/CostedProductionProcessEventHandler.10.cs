/*
 * Closes the DORBEFEN_CostedProductionProcess form when its OK button is pressed, taking that
 * button's control ID from CostedRouteForm. HandleEvent returns true only for events from that
 * form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute.PrintoutForm;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [EnableEvent(SourceFormType: "DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item are ignored; the match is an exact, case-sensitive
            // comparison against CostedRouteForm.Controls.OkButton.
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
            return result;
        }
    }
}
