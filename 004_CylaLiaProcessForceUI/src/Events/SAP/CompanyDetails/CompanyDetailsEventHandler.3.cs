/*
 * Reacts to item presses on forms of type "136". When item "1" is pressed, it loads the menu from
 * UI/Menu/menu.xml and then sets the production, resources, MRP and AE menus in that order.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    internal class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        [Log(AttributePriority = 2)]
        public override void OnItemPressedAfter(string FormUID, [ReadOnly(true)] ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // Any exception in these steps is swallowed, so a failing step silently skips the
                // steps after it.
                try
                {
                    new MenuManager("UI/Menu/menu.xml", ConnectionHolder.Application, "DORBEFEN_MENU", false);
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                }
                catch (Exception)
                { }
            }
        }

        [Log(AttributePriority = 2)]
        public override bool HandleEvent([ReadOnly(true)] ref PItemEvent itemEvent)
        {
            // FormType is turned into a string first, so it can be compared with the same "136"
            // text used in EnableEvent.
            return itemEvent.FormType.ToString() == "136";
        }


    }
}
