/*
 * Closes the costed route form when its OK button is pressed. HandleEvent claims an item event
 * only when the event's FormTypeEx equals the form type named in EnableEvent. OnItemPressedAfter
 * then compares the pressed item's UID with the OK button's ID. Both methods rethrow any exception
 * unchanged.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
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

                // String Equals is an ordinal, case-sensitive match, so presses on any other item
                // are ignored.
                if(itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
                public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;
           try
            {
                result = (itemEvent.FormTypeEx).Equals("DORBEFEN_CostedRoute");
            }
            catch (Exception ex)
            {
                throw;
            }
           return result;
        }
    }
}
