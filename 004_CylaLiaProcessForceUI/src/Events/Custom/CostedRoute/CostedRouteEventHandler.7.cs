/*
 * Closes a form of type DORBEFEN_CostedRoute after its OK button is pressed; HandleEvent returns
 * true only for events whose FormTypeEx equals that type.
 */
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
            // Presses on any other item of the form do nothing, so the form closes only through
            // the OK button.
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var ok = itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
            return ok;
        }
    }
}
