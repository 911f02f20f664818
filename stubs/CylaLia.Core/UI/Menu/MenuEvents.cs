// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Handlers that the add-on hooks on every menu event, called before the per-form handlers.
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Menu
{
    public partial class MenuEvents
    {
        private static readonly MenuEvents instance = new MenuEvents();

        private readonly List<MenuEventHandler> handlers = new List<MenuEventHandler>();

        public static MenuEvents Instance => instance;

        public void Add_MenuEvent(MenuEventHandler handler)
        {
            handlers.Add(handler);
        }

        internal bool Raise(ref MenuEvent pVal)
        {
            foreach (MenuEventHandler handler in handlers.ToArray())
            {
                handler(ref pVal, out bool bubble);
                if (!bubble && pVal.BeforeAction) return false;
            }
            return true;
        }
    }
}
