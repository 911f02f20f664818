/*
 * Reacts to presses of item 1 on form type 136 by loading menus from UI/Menu/menu.xml, then
 * applying the production, resources, MRP and AE menu setups in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    internal class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        [LoggingAdvice]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                try
                {
                    // The constructed manager is not kept in a variable. Any exception from here
                    // through the last menu call is caught and ignored, so the calls after the
                    // failing one are skipped.
                    var menuManager = new CylaLia.Core.UI.Menu.MenuManager("UI/Menu/menu.xml", Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
                    Helpers.SapMenuInitializer.SetProductionMenu();
                    Helpers.SapMenuInitializer.SetResourcesMenu();
                    Helpers.SapMenuInitializer.SetMrpMenu();
                    API.Tools.AppEngine.AppEngineManager.SetAEMenu();
                }
                catch
                {
                }
            }
        }

        [LoggingAdvice]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // FormType is converted to text before the comparison, whereas the data handler
            // compares FormTypeEx.
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
