/*
 * When item 1 is pressed on form type 136, rebuilds the add-on menus. A MenuManager is built from
 * UI/Menu/menu.xml under DORBEFEN_MENU, then the production, resources, MRP and AppEngine menu
 * setups run in that order.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    internal class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Any exception is caught and discarded, so a failing step silently skips the
                // setups after it and the user sees no error.
                try
                {
                    MenuManager menuManager = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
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
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
