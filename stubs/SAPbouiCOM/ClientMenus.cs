// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's own menus (the main menu, the Data menu
// with find/add/browse/rows, and the entries of client screens the add-on names) and what clicking them does.

using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal static partial class ClientMenus
    {
        internal const string Modules = "43520";
        internal const string Data = "1280";
        internal const string Find = "1281";
        internal const string Add = "1282";
        internal const string Remove = "1283";
        internal const string Cancel = "1284";
        internal const string Restore = "1285";
        internal const string Close = "1286";
        internal const string Duplicate = "1287";
        internal const string Next = "1288";
        internal const string Previous = "1289";
        internal const string First = "1290";
        internal const string Last = "1291";
        internal const string AddRow = "1292";
        internal const string DeleteRow = "1293";
        internal const string Refresh = "1304";
        internal const string SaveAsDraft = "5907";
        internal const string PrintPreview = "519";
        internal const string Print = "520";
        /// <summary>The setting that lets a choose-from-list's picker be shown; clicking it toggles its tick.</summary>
        internal const string PickersDisplay = "15883";

        /// <summary>The client's menus an add-on finds when it attaches.</summary>
        internal static void Build(Application app)
        {
            var root = app.Menus;
            var modules = root.AddEx(new MenuCreationParams { UniqueID = Modules, String = "Modules", Type = BoMenuType.mt_POPUP });
            root.AddEx(new MenuCreationParams { UniqueID = PrintPreview, String = "Print Preview" });
            root.AddEx(new MenuCreationParams { UniqueID = Print, String = "Print" });
            var data = root.AddEx(new MenuCreationParams { UniqueID = Data, String = "Data", Type = BoMenuType.mt_POPUP });
            foreach (var (uid, text) in new[]
            {
                (Find, "Find"), (Add, "Add"), (Remove, "Remove"), (Cancel, "Cancel"), (Restore, "Restore"), (Close, "Close"),
                (Duplicate, "Duplicate"), (Next, "Next Record"), (Previous, "Previous Record"), (First, "First Record"),
                (Last, "Last Record"), (AddRow, "Add Row"), (DeleteRow, "Delete Row"), (Refresh, "Refresh"),
            })
                data.SubMenus.AddEx(new MenuCreationParams { UniqueID = uid, String = text });
            // The module the add-on's own menu file hangs its entries under.
            modules.SubMenus.AddEx(new MenuCreationParams { UniqueID = "4352", String = "Production", Type = BoMenuType.mt_POPUP });
            // Client screens and module menus the add-on names by number (it opens them or hangs its entries there).
            foreach (var uid in new[] { "1300", "1611", "1763", "2563", "3073", "4353", "4358", "4369", "4370", "4371", "43542",
                "4876", "5377", "5890", "5896", SaveAsDraft, "5946", "6034", "8578", "12034", "12290", PickersDisplay })
                if (!root.Exists(uid))
                    modules.SubMenus.AddEx(new MenuCreationParams { UniqueID = uid, String = "Client menu " + uid, Type = BoMenuType.mt_STRING });
            BuildClientScreens(app, modules);
        }

        /// <summary>The entries a right click offers: the form's own, and what the add-on hung under the Data menu.</summary>
        internal static IEnumerable<MenuItem> ContextEntries(Application app, Form form)
        {
            var standard = new HashSet<string> { Find, Add, Remove, Cancel, Restore, Close, Duplicate, Next, Previous, First, Last, AddRow, DeleteRow, Refresh };
            foreach (var m in form.Menu.List) yield return m;
            foreach (var m in app.Menus.Item(Data).SubMenus.List.Where(m => !standard.Contains(m.UID) && m.Type != BoMenuType.mt_SEPERATOR))
                yield return m;
        }

        /// <summary>Clicks a menu entry: menu event before; unless stopped, the client's own action (a setting toggles its
        /// tick); menu event after.
        /// False when there is no such entry.</summary>
        internal static bool Click(Application app, string uid)
        {
            if (!app.MenuRegistry.TryGetValue(uid, out var entry)) return false;
            if (entry.Type == BoMenuType.mt_POPUP)
            {
                Client.Print("MENU " + uid + ": " + string.Join(" | ", entry.SubMenus.List.Select(m => m.UID + " " + UserActions.Quote(m.String))));
                return true;
            }
            var form = app.Forms.Active;
            if (!entry.Enabled || (form != null && !form.IsMenuEnabled(uid)))
            {
                Client.Error("menu " + uid + " is disabled");
                return true;
            }
            var before = new MenuEvent { MenuUID = uid, BeforeAction = true };
            if (!app.RaiseMenuEvent(before))
            {
                Client.Print("REFUSED: MENU " + uid);
                return true;
            }
            if (uid == PickersDisplay) entry.Checked = !entry.Checked;
            if (form != null && form.UniqueID != Forms.MainMenuUid) Act(form, uid);
            OpenClientScreen(app, uid);
            app.RaiseMenuEvent(new MenuEvent { MenuUID = uid, BeforeAction = false });
            return true;
        }

        /// <summary>Printing a form asks the add-on for the layout key (the record to print), before and after.</summary>
        private static void PrintForm(Form form, bool preview)
        {
            var info = new LayoutKeyInfo { FormUID = form.UniqueID, ReportTypeCode = form.ReportType, BeforeAction = true, LayoutKey = form.BusinessObject?.Key ?? string.Empty };
            if (!form.App.RaiseLayoutKeyEvent(info))
            {
                Client.Print("REFUSED: PRINT_LAYOUT_KEY " + form.UniqueID);
                return;
            }
            Client.Print((preview ? "PRINT PREVIEW " : "PRINT ") + form.UniqueID + " report=" + UserActions.Quote(form.ReportType) + " key=" + UserActions.Quote(info.LayoutKey));
            form.App.RaiseLayoutKeyEvent(new LayoutKeyInfo { FormUID = form.UniqueID, ReportTypeCode = form.ReportType, BeforeAction = false, LayoutKey = info.LayoutKey });
        }

        /// <summary>The client's own action for its Data menu entries on the active form.</summary>
        private static void Act(Form form, string uid)
        {
            switch (uid)
            {
                case Find: form.Mode = BoFormMode.fm_FIND_MODE; break;
                case Add: form.Mode = BoFormMode.fm_ADD_MODE; break;
                case Duplicate: FormModes.Duplicate(form); break;
                case Close: FormModes.CloseForm(form, raiseBefore: true); break;
                case Next:
                case Previous:
                case First:
                case Last: FormData.Browse(form, uid); break;
                case Refresh: FormData.Reload(form); break;
                case AddRow: AddRowToMatrix(form); break;
                case SaveAsDraft: ClientRecords.SaveAsDraft(form); break;
                case Remove: if (!ClientQuestions.RemoveRow(form)) FormData.Remove(form); break;
                case Print:
                case PrintPreview: PrintForm(form, uid == PrintPreview); break;
            }
        }

        /// <summary>Data > Add Row (not in find mode): an empty row at the end of the matrix that has the cursor, and so a
        /// record at the end of the data sources it is bound to; the record shown changes to update mode.</summary>
        private static void AddRowToMatrix(Form form)
        {
            if (form.Mode == BoFormMode.fm_FIND_MODE || !(form.Items.Find(form.ActiveItem ?? string.Empty)?.Specific is Matrix matrix)) return;
            matrix.FlushToDataSource();
            matrix.AddRow();
            matrix.FlushToDataSource();
            UserActions.Changed(form, true);
        }
    }

    internal static partial class Client
    {
        internal static bool ClickMenu(Application app, string uid) => ClientMenus.Click(app, uid);
    }
}

// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's own screen for the management of
// user-defined fields (form type 31, the screen whose OK button the add-on's database setup hangs
// on), opened from an entry of the client's menu. The stand-in shows it with its OK (1) and Cancel
// (2) buttons only. Used by the database install. The other client screens open from their entries too (ClientScreens).
namespace SAPbouiCOM
{
    internal static partial class ClientMenus
    {
        internal const string UserDefinedFieldsManagement = "UDF_MANAGEMENT";
        internal const string UserDefinedFieldsManagementForm = "31";

        static partial void BuildClientScreens(Application app, MenuItem modules);

        static partial void OpenClientScreen(Application app, string uid);

        static partial void BuildClientScreens(Application app, MenuItem modules)
        {
            modules.SubMenus.AddEx(new MenuCreationParams { UniqueID = UserDefinedFieldsManagement, String = "User-Defined Fields - Management", Type = BoMenuType.mt_STRING });
            ClientScreens.Build(app, modules);
        }

        static partial void OpenClientScreen(Application app, string uid)
        {
            if (ClientScreens.ByMenu(uid) is ClientScreen screen)
                ClientScreens.Open(app, screen);
            if (ClientNumbers.Menus.Contains(uid) && app.Forms.Active is Form document)
                ClientNumbers.Open(app, document, false);
            if (uid != UserDefinedFieldsManagement)
                return;
            var form = app.Forms.Create(null, UserDefinedFieldsManagementForm);
            form.Title = "User-Defined Fields - Management";
            ((Button)form.Items.Add("1", BoFormItemTypes.it_BUTTON).Specific).Caption = "OK";
            ((Button)form.Items.Add("2", BoFormItemTypes.it_BUTTON).Specific).Caption = "Cancel";
            app.Forms.Show(form);
        }
    }
}
