/*
 * Closes the costed-route form when its OK button is pressed. HandleEvent tells whether an event
 * belongs to this handler by comparing the event's form type with the same string given to the
 * EnableEvent attribute. OnItemPressedAfter then closes the current form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Abstraction;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using SAPbouiCOM;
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
                // The match is ordinal and case-sensitive, and any other item pressed on the form
                // is ignored.
                if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
                    itemEvent.CurrentForm.Close();
            }
            catch (Exception e)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
