/*
 * Closes the costed-route form when its OK button is pressed, and claims only item events from
 * forms whose FormTypeEx is "DORBEFEN_CostedRoute".
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.General.Database;
using CylaLia.ProcessForce.Data;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
    [EnableEvent("DORBEFEN_CostedRoute")]
    public class CostedRouteEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { 
                // The pressed item's UID is compared, case-sensitively, with the form's OK button
                // ID; any other item press does nothing.
                if(itemEvent.ItemUID.Equals(CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute.CostedRouteForm.Controls.OkButton))
                {
                    itemEvent.CurrentForm.Close();
                }  

            }
            catch (Exception e)
            {
                // The bare throw rethrows with the original stack trace intact.
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The match is exact and case-sensitive.
                bool result = itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
                return result;
            }
            catch (System.Exception e)
            { throw; }
        }
    }
}
