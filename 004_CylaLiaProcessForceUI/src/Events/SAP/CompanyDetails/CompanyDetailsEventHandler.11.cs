/*
 * Handles item-pressed events on form type "136". When item "1" is pressed, it builds a menu
 * manager from an XML menu file and then sets the production, resources, MRP and AE menus. Any
 * exception in this sequence is swallowed, so the form carries on either way.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Menu;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails {
  [EnableEvent("136")]
  internal class CompanyDetailsEventHandler : ApplicationItemEvent {
    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
      if (itemEvent.ItemUID == "1") {
        try {
          var menuManager = new CylaLia.Core.UI.Menu.MenuManager(
            "UI/Menu/menu.xml",
            CylaLia.Core.Connection.ConnectionHolder.Application,
            "DORBEFEN_MENU",
            false);
          // These run in this order after the menu manager is constructed, and an exception in any
          // call skips the remaining ones.
          SapMenuInitializer.SetProductionMenu();
          SapMenuInitializer.SetResourcesMenu();
          SapMenuInitializer.SetMrpMenu();
          AppEngineManager.SetAEMenu();
        }
        catch (Exception) {
        }

      }

    }

    public override bool HandleEvent(ref PItemEvent itemEvent) {
      // FormType is converted to a string so it can be compared with the "136" id.
      return itemEvent.FormType.ToString()== "136";
    }
  }
}
