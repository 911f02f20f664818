/*
 * When item "1" is pressed on form type "136", loads the menu definition from UI/Menu/menu.xml and
 * then adds production, resources, MRP and AppEngine menu entries. Any exception is caught and
 * ignored, so the press still completes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.UI.Events.Helpers;

using SAPbouiCOM;
using System;


using MessageBox = CylaLia.Core.UI.Forms.MessageBox;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent("136")]
    internal class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
                try
                {
                    new MenuManager("UI/Menu/menu.xml", CylaLia.Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);

                    // These calls run only after the XML menu load succeeds, and one that throws
                    // skips those after it.
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    AppEngineManagerUI.SetAEMenu();
                }
                catch (Exception)
                {
                }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Compares the form type as text, so it matches only when FormType converts to "136".
            return itemEvent.FormType.ToString() == "136";
        }
    }
}
