// The classes ProcessForceUIInitializer calls at start that the first commit does not hold. Nothing
// else in the repo calls them or tells what they set up beyond their names and the call sites, so
// each has only the member its caller calls, and does only what its call site shows.

namespace CylaLia.ProcessForce.Tools
{
    /// <summary>Keyboard shortcuts of the add-on's menus (set up again on every menu event).</summary>
    public class SapShortcut
    {
        public void InitializeProcessForceShortcuts()
        {
        }
    }

    /// <summary>The client's fonts as the add-on's screens need them.</summary>
    public static class SapFonts
    {
        public static void CorrectSapFonts()
        {
        }
    }

    /// <summary>The add-on's menu entries the user logged on at start may open.</summary>
    public static class UserMenuAccessManager
    {
        public static void GetUserAccessForMenu(string userCode)
        {
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events
{
    /// <summary>Is told of the menu events of UDO screens.</summary>
    public interface IMenuUDONotifier
    {
    }

    /// <summary>The add-on's notifier of UDO menu events.</summary>
    public class MenuUDONotifier : IMenuUDONotifier
    {
    }

    /// <summary>Holds the notifiers of UDO menu events.</summary>
    public class MenuUDONotifierManager
    {
        private readonly System.Collections.Generic.List<IMenuUDONotifier> notifiers = new System.Collections.Generic.List<IMenuUDONotifier>();

        public static MenuUDONotifierManager Instance { get; } = new MenuUDONotifierManager();

        public void AddUDONotifier(IMenuUDONotifier notifier)
        {
            notifiers.Add(notifier);
        }
    }

    /// <summary>The add-on's choose-from-list event registrations.</summary>
    public class ChooseFromListsRegistrator
    {
        public void RegisterEvents()
        {
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.EvenHandlers
{
    /// <summary>Menu events of the add-on's UDO screens.</summary>
    public static class AppMenusUDOEventsManager
    {
        public static void initialize()
        {
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.ItemEvents
{
    /// <summary>Events of the client's production order screen.</summary>
    public static class ProductionOrderFormEventsManager
    {
        public static void Run()
        {
        }
    }
}

namespace CylaLia.ProcessForce.UI.ProductionEngine.DocumentProperties
{
    /// <summary>The client's capacity calendar dialog.</summary>
    public static class CapacityCalendarDialogManager
    {
        public static void Run()
        {
        }
    }
}
