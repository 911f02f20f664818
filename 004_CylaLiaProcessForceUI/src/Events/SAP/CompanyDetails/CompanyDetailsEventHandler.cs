/*
 * When item "1" is pressed on form type "136", sets up the add-on menus. It first builds a
 * MenuManager from "UI/Menu/menu.xml" for the connected application, then sets the production,
 * resources, MRP and AppEngine menus in that order. HandleEvent limits the handler to events from
 * that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        [LogAspect(Category = "UI.Events.SAP")]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // An exception from any step is caught and ignored, so the steps after the one
                // that threw are skipped and nothing is reported to the form.
                try
                {
                    new MenuManager("UI/Menu/menu.xml", Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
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

        [LogAspect(Category = "UI.Events.SAP")]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
