/*
 * Closes the costed route form when its OK button is pressed, once the press has been handled, and
 * ignores every other item; HandleEvent accepts only events whose form type matches the string
 * named in the EnableEvent attribute.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_CostedRoute")]
    public class CostedRouteEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
        }
    }
}
