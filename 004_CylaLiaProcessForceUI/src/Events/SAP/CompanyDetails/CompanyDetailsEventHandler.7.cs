/*
 * Reacts to item presses on SAP form type 136: when item 1 is pressed, it loads the menu from
 * UI/Menu/menu.xml, then applies the production, resources, MRP and app engine menu setup in that
 * order.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("136")]
    internal class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Any exception in these steps is discarded, so one failing call skips the menu
                // calls after it and the caller never sees the error.
                try
                {
                    new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);

                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                }
                catch { }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // FormType is converted to text before it is compared with 136.
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
