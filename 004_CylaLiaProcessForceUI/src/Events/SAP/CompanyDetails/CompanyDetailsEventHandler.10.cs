/*
 * After the item with UID "1" is pressed on form type "136", the menus are rebuilt: loads the XML
 * menu definition, then runs the production, resources, MRP and AppEngine menu setups in order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
            if (itemEvent.ItemUID == "1")
            {
                // An exception in any step skips the steps after it and is swallowed, so no error
                // reaches the caller.
                try
                {
                    // The new object is built only for its side effects and is not kept.
                    new CylaLia.Core.UI.Menu.MenuManager("UI/Menu/menu.xml", CylaLia.Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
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
            return (itemEvent.FormType.ToString() == "136");
        }
    }
}
