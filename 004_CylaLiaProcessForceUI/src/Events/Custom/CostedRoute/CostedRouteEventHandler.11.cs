/*
 * Closes the costed-route form when its OK button is pressed, and claims only item events whose
 * form type is that same form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
    [EnableEvent("DORBEFEN_CostedRoute")]
    public class CostedRouteEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive string comparison, so an event from any other form type yields
            // false.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
        }

    }
}
