/*
 * When item "1" is pressed on a form of type "136", rebuilds the add-on menu from UI/Menu/menu.xml
 * and then adds the production, resources, MRP and AE menu entries, in that order; HandleEvent
 * restricts the handler to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Managers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{


    [EnableEvent("136")]
    internal class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            
            if (itemEvent.ItemUID == "1")
            {
                // Any exception is caught and dropped, so a failure in one step skips the
                // remaining menu calls and nothing reaches the caller.
                try
                {
                    new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                }
                catch (System.Exception)
                { 
                }
            }
    }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
