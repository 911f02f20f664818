/*
 * When item "1" is pressed on form type "136", the handler sets up the add-on menus. It loads the
 * menu definition first, then sets the production, resources, MRP and AppEngine menus in that
 * order. Any exception is caught and dropped, so a failing step skips the steps after it without
 * notice.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    internal class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item of this form are ignored.
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // The menu definition is loaded from menu.xml under DORBEFEN_MENU before the
                    // individual menus are set.
                    var menu = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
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
            // FormType is turned into a string before it is compared with "136".
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
