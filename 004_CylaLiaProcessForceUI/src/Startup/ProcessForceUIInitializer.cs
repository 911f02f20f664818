/*
 * Sets up the add-in's user interface at startup. CustomInitialize calls each setup step once in a
 * fixed order: the event registry, the global event handler, fonts, shortcuts, form item events,
 * the UDO notifier, the event-handler managers, choose-from-list registrations, menu access and
 * finally the version steps. Each step is a thin wrapper around one call into a registry or
 * manager. Under C# rules, a call to a partial void method that no part of the class implements is
 * removed.
 */
using CylaLia.Core.UI.Controls.Grids;
using CylaLia.Core.UI.Controls.Grids.Events;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Events.Global;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.CustomGrid;
using CylaLia.ProcessForce.UI.Events.ItemEvents;
using CylaLia.Core.UI.Startup;
using CylaLia.ProcessForce.API.Menus;
using CylaLia.ProcessForce.API.Menus.Forms.Processes;
using CylaLia.ProcessForce.API.Menus.Items;
using CylaLia.ProcessForce.UI.Events.EvenHandlers;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.UDO;
using CylaLia.ProcessForce.API.Models.BaseUIObjects;
using CylaLia.ProcessForce.UI.ProductionEngine.DocumentProperties;
using CylaLia.Core.UI.ChooseFromLists;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Startup
{
    public partial class ProcessForceUIInitializer
    {
        /// <summary>
        /// The event registry is set up before any handler or form event is attached.
        /// </summary>
        private void CustomInitialize()
        {
            InitializeEventsRegister();
            InitializeUIEvents();
            InitializeFonts();
            InitializeShortcuts();
            InitializeFormsRegister();
            InitializeUDOObjectsRegister();
            IntializeEventHandlerManagers();
            InitializeChooseFromListRegistrations();
            InitializeMenuAcesss();
            InitializeVersionNumber();
            SetLteVersion();
        }

        /// <summary>
        /// These are partial methods; the call to the load method has an effect only if another
        /// part of the class gives it a body.
        /// </summary>
        partial void ApplicationMenusEventFilterManager_Load();
        partial void SetVersion();
        private void InitializeMenuAcesss()
        {
            // Menu access is looked up for the user code of the signed-in SBO user.
            UserMenuAccessManager.GetUserAccessForMenu(SboModel.SboUser.UserCode);
        }

        private void InitializeChooseFromListRegistrations()
        {
            var registrator = new ChooseFromListsRegistrator();
            registrator.RegisterEvents();
        }

        private void InitializeFormsRegister()
        {
            CylaLia.Core.UI.UIInitializator.ItemEventRegister.RegisterAllEvents();
        }

        private void InitializeUIEvents()
        {
            // The handler is not stored; after InitializeEvents it is reached only through what
            // that call registers.
            CylaLia.ProcessForce.UI.Events.Global.ProcessForceEventHandler eventHandler =
                new CylaLia.ProcessForce.UI.Events.Global.ProcessForceEventHandler(SboModel.SboApp);
            eventHandler.InitializeEvents();
        }

        private void InitializeShortcuts()
        {
            MenuEvents.Instance.Add_MenuEvent(eventHandler_Shortcut);
        }

        private void eventHandler_Shortcut(ref MenuEvent pVal, out bool BubbleEvent)
        {
            {
                // Setting BubbleEvent to true lets the client go on with the menu action.
                BubbleEvent = true;
                // A new SapShortcut is made and its shortcuts are set up again on every menu
                // event.
                SapShortcut _Shortcut = new SapShortcut();
                _Shortcut.InitializeProcessForceShortcuts();
            }
        }

        private void InitializeEventsRegister()
        {
            CylaLia.Core.UI.Events.EventRegisterHelper.Register();
        }

        private void InitializeFonts()
        {
            SapFonts.CorrectSapFonts();
        }

        private void InitializeUDOObjectsRegister()
        {
            MenuUDONotifierManager.Instance.AddUDONotifier(new MenuUDONotifier());
        }

        private void IntializeEventHandlerManagers()
        {
            AppMenusUDOEventsManager.initialize();
            ApplicationMenusEventFilterManager_Load();
            // The managers start in this order after the UDO menu events and the optional filter
            // load.
            ProductionOrderFormEventsManager.Run();
            CapacityCalendarDialogManager.Run();
        }

        partial void SetLteVersion();
    }
}
