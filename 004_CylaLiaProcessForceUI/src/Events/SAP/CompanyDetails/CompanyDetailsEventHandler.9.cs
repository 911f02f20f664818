/*
 * Reacts to item presses on form type 136: when item "1" is pressed, it loads the menu XML against
 * the connected application, then sets the production, resources, MRP and AE menus in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Tools.AppEngine;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1")
                {
                    // An exception from any of the menu steps is swallowed here, so the remaining
                    // steps are skipped and the press event still completes.
                    try
                    {
                        var menuManager = new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                        SapMenuInitializer.SetProductionMenu();
                        SapMenuInitializer.SetResourcesMenu();
                        SapMenuInitializer.SetMrpMenu();
                        AppEngineManager.SetAEMenu();
                    }
                    catch 
                    {
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // FormType is converted to a string before the comparison, so a numeric form type of
            // 136 matches.
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
