/*
 * After item "1" is pressed on form type "136", builds the menus: a MenuManager loads the menu
 * XML, then the production, resources, MRP and AppEngine menu setups run in that order. Any
 * exception is swallowed, which skips the remaining steps.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {            
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    var manager =
                           new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false); // Menu initialization
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManager.SetAEMenu();
                }
                catch (Exception)
                {
                   
                }
            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // FormType is turned into a string so it can be compared with the "136" text in the
            // attribute.
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
