/*
 * After the item with UID "1" on the company-details form is pressed, the add-on menus are
 * rebuilt. A MenuManager is built from UI/Menu/menu.xml, then the production, resources, MRP and
 * AppEngine menu helpers run in a fixed order. Any exception in that sequence is caught and
 * dropped, so later steps are skipped without any notice. HandleEvent returns true for every item
 * event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database.Relations;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.CompanyDetails
{
    [EnableEvent(CylaLia.ProcessForce.Database.Relations.BusinessObjects.CompanyDetails)]
    class CompanyDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
            // Presses of any other item on this form do nothing here.
            if (itemEvent.ItemUID == "1" )
            {
                try
                {
                    // The MenuManager object is not kept, so only its constructor has any effect.
                    // It runs before the SapMenuInitializer calls.
                    new CylaLia.Core.UI.Menu.MenuManager("UI/Menu/menu.xml", Core.Connection.ConnectionHolder.Application, "DORBEFEN_MENU", false);
                    SapMenuInitializer.SetProductionMenu();
                    SapMenuInitializer.SetResourcesMenu();
                    SapMenuInitializer.SetMrpMenu();
                    CylaLia.ProcessForce.API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                }
                catch (System.Exception ex)
                {}
            }
        }
            
        

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool BubbleEvent = true;
            // This check compares the form type as text with the CompanyDetails value, but neither
            // branch changes BubbleEvent, so the result is always true.
            if (itemEvent.FormType.ToString() == CylaLia.ProcessForce.Database.Relations.BusinessObjects.CompanyDetails)
            {
                if (itemEvent.ItemUID == "1")
                {
                }
            }
            return BubbleEvent;
        }
    }
}
