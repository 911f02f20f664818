/*
 * Handles item events for forms of type DORBEFEN_CostedRoute. HandleEvent accepts an event only
 * when the form type matches that string. After an item is pressed, a press of the form's OK
 * button closes the current form.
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
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                    // The comparison is ordinal, and a null FormTypeEx throws here instead of
                    // returning false.
                    return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
