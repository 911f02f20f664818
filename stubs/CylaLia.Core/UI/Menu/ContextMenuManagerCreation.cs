// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Collects the right-click menu entries of one form for one click (AddNewMenu), puts them on the
// form's right-click menu (AddMenuToSAPForm) and takes them off again after the click (DistroyFormMenu).
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Menu
{
    public partial class ContextMenuManagerCreation
    {
        public enum MenuType
        {
            Menu,
            Separator,
            Popup,
            mt_String = Menu,
            String = Menu,
            STRING = Menu,
            SubMenu = Popup,
            Default = Menu,
            // A plain entry of the client's context menu (the item details screen's revision entries).
            SAP = Menu,
        }

        private sealed class Entry
        {
            public string Uid;
            public string TranslationUid;
            public MenuType Type;
            public string ParentUid;
            public int Position;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private readonly List<string> added = new List<string>();

        public ContextMenuManagerCreation(string formUniqueID)
        {
            FormUniqueID = formUniqueID;
        }

        public string FormUniqueID { get; set; }

        /// <summary>Forgets the entries collected for the previous click.</summary>
        public void ClearInformation()
        {
            entries.Clear();
        }

        /// <param name="position">Order among the collected entries (lowest first); -1 keeps the order they come in.</param>
        public void AddNewMenu(string uid, string translationUid, MenuType type = MenuType.Menu, string parentUid = "", int position = -1)
        {
            // A separator comes without a UID from its callers; the client needs one, so it gets its own.
            if (type == MenuType.Separator && string.IsNullOrEmpty(uid)) uid = FormUniqueID + "_Sep" + entries.Count;
            if (entries.Any(e => e.Uid == uid)) return;
            entries.Add(new Entry { Uid = uid, TranslationUid = translationUid, Type = type, ParentUid = parentUid ?? string.Empty, Position = position });
        }

        /// <summary>Adds the collected entries to the form's right-click menu; children under their parent popup.</summary>
        public void AddMenuToSAPForm(Form form)
        {
            var ordered = entries.Select((e, i) => new { e, i })
                .OrderBy(x => x.e.Position < 0 ? int.MaxValue : x.e.Position).ThenBy(x => x.i).Select(x => x.e);
            foreach (var entry in ordered)
            {
                global::SAPbouiCOM.Menus target = form.Menu;
                if (!string.IsNullOrEmpty(entry.ParentUid))
                {
                    if (!form.Menu.Exists(entry.ParentUid)) continue;
                    target = form.Menu.Item(entry.ParentUid).SubMenus;
                }
                if (target.Exists(entry.Uid)) continue;
                target.AddEx(new MenuCreationParams
                {
                    UniqueID = entry.Uid,
                    String = Translation.GetTranslatedMessage(entry.TranslationUid),
                    Type = GetMenuType(entry.Type),
                });
                added.Add(entry.Uid);
            }
        }

        /// <summary>Takes the entries added by AddMenuToSAPForm off the form's right-click menu again.</summary>
        public void DistroyFormMenu(Form form)
        {
            foreach (var entry in entries.Where(e => !string.IsNullOrEmpty(e.ParentUid)).Concat(entries.Where(e => string.IsNullOrEmpty(e.ParentUid))))
            {
                if (!added.Contains(entry.Uid)) continue;
                if (!string.IsNullOrEmpty(entry.ParentUid))
                {
                    if (form.Menu.Exists(entry.ParentUid) && form.Menu.Item(entry.ParentUid).SubMenus.Exists(entry.Uid))
                        form.Menu.Item(entry.ParentUid).SubMenus.RemoveEx(entry.Uid);
                }
                else if (form.Menu.Exists(entry.Uid))
                {
                    form.Menu.RemoveEx(entry.Uid);
                }
                added.Remove(entry.Uid);
            }
        }

        private static BoMenuType GetMenuType(MenuType type)
        {
            switch (type)
            {
                case MenuType.Separator:
                    return BoMenuType.mt_SEPERATOR;
                case MenuType.Popup:
                    return BoMenuType.mt_POPUP;
                default:
                    return BoMenuType.mt_STRING;
            }
        }
    }
}
