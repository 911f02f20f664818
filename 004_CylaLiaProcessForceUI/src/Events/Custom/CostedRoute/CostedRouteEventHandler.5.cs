/*
 * Closes the costed route form when its OK button is pressed. HandleEvent decides whether an item
 * event belongs to this handler by matching the form type against the same string used in the
 * EnableEvent attribute, and OnItemPressedAfter then does the closing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
    [EnableEvent("DORBEFEN_CostedRoute")]
    public class CostedRouteEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Presses on any other item leave the form open.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
                return;
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // A null FormTypeEx would throw here, and the catch block rethrows it.
                return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
            }
            catch
            {
                throw;
            }
        }
    }
}
