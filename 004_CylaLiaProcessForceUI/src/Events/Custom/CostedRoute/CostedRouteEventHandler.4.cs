/*
 * Closes the costed route form when its OK button is pressed. It claims only item events whose
 * form type is DORBEFEN_CostedRoute, the same string as its EnableEvent attribute.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
    using System;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;

    [EnableEvent("DORBEFEN_CostedRoute")]
    public class CostedRouteEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        /// <summary>
        /// The form type must match exactly, since string.Equals compares case-sensitively.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
        }
    }
}
