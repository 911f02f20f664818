// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's menus (main menu, Data menu, the
// add-on's own entries) and the right-click menus of forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    /// <summary>A list of menu entries: the client's menus, a popup's sub menus or a form's right-click menu.</summary>
    public partial class Menus : IEnumerable
    {
        private readonly Application application;
        private readonly MenuItem parent;
        private readonly Form form;
        private readonly List<MenuItem> items = new List<MenuItem>();

        internal Menus(Application application, Form form = null, MenuItem parent = null)
        {
            this.application = application;
            this.form = form;
            this.parent = parent;
        }

        public int Count => items.Count;

        /// <summary>A menu entry by UID (anywhere in the client's menus when this is the application's list) or position.</summary>
        public MenuItem Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= items.Count) throw new ComException("Menu - Invalid index: " + i);
                return items[i];
            }
            var uid = Convert.ToString(Index);
            var found = Find(uid);
            if (found == null) throw new ComException("Menu - Not found: " + uid);
            return found;
        }

        public bool Exists(string UniqueID) => Find(UniqueID) != null;

        public MenuItem Add(string UniqueID, string String, BoMenuType Type, int Position)
        {
            return AddEx(new MenuCreationParams { UniqueID = UniqueID, String = String, Type = Type, Position = Position });
        }

        public MenuItem AddEx(MenuCreationParams CreationPackage)
        {
            var uid = CreationPackage.UniqueID;
            if (string.IsNullOrEmpty(uid)) throw new ComException("Menu - No unique ID");
            if (application.MenuRegistry.ContainsKey(uid) && CreationPackage.Type != BoMenuType.mt_SEPERATOR)
                throw new ComException("Menu - Already exists: " + uid);
            var item = new MenuItem(application, uid, CreationPackage.String, CreationPackage.Type, parent)
            {
                Enabled = CreationPackage.Enabled,
                Checked = CreationPackage.Checked,
                Image = CreationPackage.Image,
            };
            int pos = CreationPackage.Position;
            if (pos < 0 || pos > items.Count) items.Add(item);
            else items.Insert(pos, item);
            application.MenuRegistry[uid] = item;
            return item;
        }

        public void RemoveEx(string UniqueID)
        {
            var item = Find(UniqueID);
            if (item == null) throw new ComException("Menu - Not found: " + UniqueID);
            item.Detach();
        }

        public void Remove(MenuItem oMenuItem)
        {
            oMenuItem.Detach();
        }

        public IEnumerator GetEnumerator() => items.ToList().GetEnumerator();

        internal IList<MenuItem> List => items;

        private MenuItem Find(string uid)
        {
            if (uid == null) return null;
            if (parent == null && form == null)
                return application.MenuRegistry.TryGetValue(uid, out var any) ? any : null;
            return items.FirstOrDefault(m => m.UID == uid);
        }
    }

    /// <summary>The parameters of a new menu entry.</summary>
    public partial class MenuCreationParams
    {
        public string UniqueID { get; set; }
        public string String { get; set; } = string.Empty;
        public BoMenuType Type { get; set; } = BoMenuType.mt_STRING;
        public int Position { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        /// <summary>
        /// This stub only stores the image, unlike the client, which loads it from the file it
        /// names and shows it beside the entry.
        /// </summary>
        public string Image { get; set; }
    }

    /// <summary>A menu entry: a string (clickable), a popup with sub menus, or a separator.</summary>
    public partial class MenuItem
    {
        private readonly Application application;

        internal MenuItem(Application application, string uid, string text, BoMenuType type, MenuItem parent)
        {
            this.application = application;
            UID = uid;
            String = text ?? string.Empty;
            Type = type;
            Parent = parent;
            SubMenus = new Menus(application, null, this);
        }

        public string UID { get; }
        public string String { get; set; }
        public BoMenuType Type { get; }
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
        public string Image { get; set; }
        public Menus SubMenus { get; }
        internal MenuItem Parent { get; }

        /// <summary>Clicks the entry as the user would.</summary>
        public void Activate()
        {
            application.ActivateMenuItem(UID);
        }

        internal void Detach()
        {
            foreach (MenuItem sub in SubMenus.List.ToList()) sub.Detach();
            if (Parent != null) Parent.SubMenus.List.Remove(this);
            else foreach (var f in application.Forms.All) f.Menu.List.Remove(this);
            if (application.MenuRegistry.TryGetValue(UID, out var registered) && registered == this)
                application.MenuRegistry.Remove(UID);
        }
    }

    public partial class Application
    {
        internal readonly Dictionary<string, MenuItem> MenuRegistry = new Dictionary<string, MenuItem>();
    }
}
