/*
 * Closes the costed route form when its OK button is pressed. HandleEvent reports whether an event
 * comes from a form whose type matches that form's type.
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
            try
            {
                // Presses on any other item do nothing, so the form stays open.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                    itemEvent.CurrentForm.Close();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx.Equals(CostedRouteForm.FormType);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
