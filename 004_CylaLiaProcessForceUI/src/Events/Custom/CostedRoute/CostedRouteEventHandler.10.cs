/*
 * Handles item events for the DORBEFEN_CostedRoute form type and closes the form once its OK
 * button has been pressed.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;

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

        /// <summary>
        /// Compares the form type exactly, so events from other forms fail this check; the same
        /// string appears in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) 
            => itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
    }
}
