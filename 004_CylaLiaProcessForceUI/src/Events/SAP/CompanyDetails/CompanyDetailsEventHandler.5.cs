/*
 * Rebuilds menus after an item press on form type "136". When the pressed item is "1", it loads a
 * MenuManager from UI/Menu/menu.xml against the current application, then applies the production,
 * resources, MRP and App Engine menus in that order.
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
        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            if (itemEvent.ItemUID == "1")
            {
                // Any exception here is caught and ignored, so a failing step skips the remaining
                // menu setup without notice.
                try
                {
                    new MenuManager("UI/Menu/menu.xml",
                        ConnectionHolder.Application,
                        "DORBEFEN_MENU",
                        false);
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                }
                catch (Exception)
                {
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // FormType is converted to text so it can be compared with the string "136".
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
