/*
 * Closes the form when the item whose ID matches CostedRouteForm's OK button is pressed;
 * HandleEvent limits the handler to forms of type DORBEFEN_CostedProductionProcess.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [EnableEvent("DORBEFEN_CostedProductionProcess")]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any other item press leaves the form open.
            if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
            {
                // Closes only the form that raised the event.
                itemEvent.CurrentForm.Close();
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedProductionProcess");
        }
    }
}
