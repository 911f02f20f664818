/*
 * Closes the costed-route form once its OK button has been pressed. HandleEvent accepts only
 * events whose FormTypeEx is DORBEFEN_CostedRoute, the same string given to the EnableEvent
 * attribute.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
    [EnableEvent("DORBEFEN_CostedRoute")]
    public class CostedRouteEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Presses on any other item are ignored. The match is an exact, case-sensitive
                // comparison with the ID held in CostedRouteForm.Controls.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception)
            {
                // Rethrows the caught exception unchanged, keeping its stack trace.
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Restricts this handler to forms of type DORBEFEN_CostedRoute.
                bool f = itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
                return f;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
