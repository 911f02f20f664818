// Stand-in for the ERP client's UI API (SAPbouiCOM): the user actions read from standard input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal static class Commands
    {
        internal const string Help =
            "menu <menuUID> [<form>] | set <form> <item> <value> | cell <form> <item> <column> <row> <value> | press <form> <item> [<row>] | " +
            "dclick <form> <item> [<column> <row>] | choose <form> <item> [<column> <row>] <value> | rclick <form> <item> [<column> <row>] (then menu <entry> picks from it) | link <form> <item> [<column> <row>] | " +
            "key <form> <item> [<column> <row>] <code> [ctrl|shift|alt] | show <form> | forms | answer <n> | quit";

        internal static void Run(Application app, string verb, List<string> args)
        {
            // An open right-click menu stays open for the user's pick (menu <entry> [<form>]); anything else closes it first.
            bool pick = verb == "menu" && args.Count > 0 && UserActions.PicksFromMenu(app, args[0], args.Count > 1 ? args[1] : null);
            if (!pick) UserActions.CloseMenu(app);
            switch (verb)
            {
                case "forms":
                    Forms(app);
                    return;
                case "menu":
                    if (!Need(args, 1, "menu <menuUID> [<form>]")) return;
                    if (args.Count > 1)
                    {
                        // The entry is clicked while that form is the active one.
                        var on = FindForm(app, args[1]);
                        if (on == null) return;
                        app.Forms.Activate(on);
                    }
                    if (!ClientMenus.Click(app, args[0])) Client.Error("no menu " + args[0]);
                    // A submenu picked opens; the menu stays up for the pick of one of its entries (an entry its handler removed is none).
                    if (pick && !(app.MenuRegistry.TryGetValue(args[0], out var picked) && picked.Type == BoMenuType.mt_POPUP)) UserActions.CloseMenu(app);
                    return;
                case "show":
                    if (!Need(args, 1, "show <form>")) return;
                    var shown = FindForm(app, args[0]);
                    if (shown != null) Show(shown);
                    return;
                case "set":
                    if (!Need(args, 3, "set <form> <item> <value>")) return;
                    OnItem(app, args, (f, i) => UserActions.Set(f, i, Rest(args, 2)), string.Empty);
                    return;
                case "cell":
                    if (!Need(args, 5, "cell <form> <item> <column> <row> <value>") || !Row(args[3], out var row)) return;
                    OnItem(app, args, (f, i) => UserActions.SetCell(f, i, args[2], row, Rest(args, 4)), args[2], row);
                    return;
                case "press":
                    if (!Need(args, 2, "press <form> <item> [<row>]")) return;
                    if (args.Count > 2 && int.TryParse(args[2], out var prow))
                        OnItem(app, args, (f, i) => UserActions.SelectRow(i, prow));
                    else
                        OnItem(app, args, (f, i) => UserActions.Press(f, i, BoCellClickType.ct_Regular));
                    return;
                case "dclick":
                    if (!Need(args, 2, "dclick <form> <item> [<column> <row>]")) return;
                    if (args.Count > 3 && int.TryParse(args[3], out var drow))
                        OnItem(app, args, (f, i) => UserActions.ClickCell(i, args[2], drow, BoCellClickType.ct_Double));
                    else
                        OnItem(app, args, (f, i) => UserActions.Press(f, i, BoCellClickType.ct_Double));
                    return;
                case "choose":
                    if (!Need(args, 3, "choose <form> <item> [<column> <row>] <value>")) return;
                    if (args.Count >= 5 && int.TryParse(args[3], out var crow))
                        OnItem(app, args, (f, i) => Choosing.Choose(f, i, args[2], crow, Rest(args, 4)));
                    else
                        OnItem(app, args, (f, i) => Choosing.Choose(f, i, string.Empty, -1, Rest(args, 2)));
                    return;
                case "rclick":
                    if (!Need(args, 2, "rclick <form> <item> [<column> <row>]")) return;
                    OnItem(app, args, (f, i) => UserActions.RightClick(f, i, args.Count > 3 ? args[2] : string.Empty, args.Count > 3 && int.TryParse(args[3], out var r) ? r : -1));
                    return;
                case "key":
                    if (!Need(args, 3, "key <form> <item> [<column> <row>] <code> [ctrl|shift|alt]")) return;
                    {
                        var mod = Enum.TryParse("mt_" + args[args.Count - 1].ToUpperInvariant(), out BoModifiersEnum m) && args.Count > 3 ? m : BoModifiersEnum.mt_None;
                        int n = args.Count - (mod == BoModifiersEnum.mt_None ? 0 : 1);
                        if (!int.TryParse(args[n - 1], out var ch)) { Client.Error("not a character code: " + args[n - 1]); return; }
                        OnItem(app, args, (f, i) => UserActions.Key(f, i, n > 3 ? args[2] : string.Empty, n > 4 && int.TryParse(args[3], out var r) ? r : -1, ch, mod));
                    }
                    return;
                case "link":
                    if (!Need(args, 2, "link <form> <item> [<column> <row>]")) return;
                    OnItem(app, args, (f, i) => UserActions.Link(f, i, args.Count > 3 ? args[2] : string.Empty, args.Count > 3 && int.TryParse(args[3], out var r) ? r : -1));
                    return;
                case "quit":
                    Client.Quit(app);
                    return;
                case "help":
                    Client.Print("COMMANDS: " + Help);
                    return;
            }
            Client.Error("unknown action " + verb + "; " + Help);
        }

        private static bool Need(List<string> args, int n, string usage)
        {
            if (args.Count >= n) return true;
            Client.Error("usage: " + usage);
            return false;
        }

        private static bool Row(string s, out int row)
        {
            if (int.TryParse(s, out row)) return true;
            Client.Error("not a row number: " + s);
            return false;
        }

        private static string Rest(List<string> args, int from) => string.Join(" ", args.Skip(from));

        internal static Form FindForm(Application app, string uidOrType)
        {
            var form = app.Forms.Find(uidOrType);
            if (form == null) Client.Error("no open form " + uidOrType);
            return form;
        }

        /// <summary>Finds the form and item, makes the form the active one (the user works in it), and acts, unless a value
        /// refused in another field (than the item's, or its cell's when typed) keeps the cursor.</summary>
        private static void OnItem(Application app, List<string> args, Action<Form, Item> act, string col = null, int row = -1)
        {
            var form = FindForm(app, args[0]);
            if (form == null) return;
            var item = form.Items.Find(args[1]);
            if (item == null)
            {
                Client.Error("no item " + args[1] + " on form " + form.UniqueID + " (" + form.TypeEx + ")");
                return;
            }
            app.Forms.Activate(form);
            if (UserActions.Revalidated(form, item, col, row)) act(form, item);
        }

        private static void Forms(Application app)
        {
            var all = app.Forms.All.ToList();
            if (all.Count == 0) Client.Print("FORMS: none");
            foreach (var f in all)
                Client.Print("FORM " + f.UniqueID + " type=" + f.TypeEx + " mode=" + ModeName(f.Mode) + " title=" + UserActions.Quote(f.Title)
                    + (app.Forms.Active == f ? " (active)" : string.Empty));
        }

        internal static string ModeName(BoFormMode mode) => mode.ToString().Substring(3).Replace("_MODE", string.Empty);

        /// <summary>Prints a form as the user sees it: type, mode, title, each item and its value, matrix and grid rows.</summary>
        internal static void Show(Form f)
        {
            Client.Print("FORM " + f.UniqueID + " type=" + f.TypeEx + " mode=" + ModeName(f.Mode) + " title=" + UserActions.Quote(f.Title)
                + " pane=" + f.PaneLevel + (f.BusinessObject != null ? " object=" + f.BusinessObject.Type : string.Empty));
            foreach (var item in f.Items.All)
            {
                var flags = (item.Visible && item.OnPane(f.PaneLevel) ? string.Empty : " hidden") + (item.Enabled ? string.Empty : " disabled");
                var head = "  " + item.UniqueID + " " + Kind(item) + flags;
                switch (item.Specific)
                {
                    case EditText e:
                        Client.Print(head + " = " + UserActions.Quote(e.Value) + Cfl(e.ChooseFromListUID));
                        break;
                    case ComboBox c:
                        Client.Print(head + " = " + UserActions.Quote(c.Value) + (c.Selected != null && c.Selected.Description != c.Value ? " (" + c.Selected.Description + ")" : string.Empty)
                            + " of [" + string.Join(", ", c.ValidValues.Cast<ValidValue>().Select(v => v.Value)) + "]");
                        break;
                    case CheckBox k:
                        Client.Print(head + " " + UserActions.Quote(k.Caption) + " = " + (k.Checked ? "checked" : "unchecked"));
                        break;
                    case OptionBtn o:
                        Client.Print(head + " " + UserActions.Quote(o.Caption) + " = " + (o.Selected ? "selected" : "-"));
                        break;
                    case Button b:
                        Client.Print(head + " " + UserActions.Quote(b.Caption) + Cfl(b.ChooseFromListUID));
                        break;
                    case ButtonCombo bc:
                        Client.Print(head + " " + UserActions.Quote(bc.Caption) + " of [" + string.Join(", ", bc.ValidValues.Cast<ValidValue>().Select(v => v.Value)) + "]");
                        break;
                    case Folder fo:
                        Client.Print(head + " " + UserActions.Quote(fo.Caption) + " pane=" + fo.Pane + (fo.Selected ? " selected" : string.Empty));
                        break;
                    case StaticText s:
                        Client.Print(head + " " + UserActions.Quote(s.Caption));
                        break;
                    case LinkedButton l:
                        Client.Print(head + " to " + item.LinkTo);
                        break;
                    case Matrix m:
                        ShowMatrix(head, m);
                        break;
                    case Grid g:
                        ShowGrid(head, g);
                        break;
                    default:
                        Client.Print(head);
                        break;
                }
            }
        }

        private static string Cfl(string uid) => string.IsNullOrEmpty(uid) ? string.Empty : " list=" + uid;

        private static string Kind(Item item)
        {
            var name = item.Type.ToString();
            return name.StartsWith("it_") ? name.Substring(3).ToLowerInvariant() : name;
        }

        private static void ShowMatrix(string head, Matrix m)
        {
            var cols = m.Columns.All.Where(c => c.Visible).ToList();
            Client.Print(head + " rows=" + m.RowCount + " columns: " + string.Join(" | ", cols.Select(c => c.UniqueID + (string.IsNullOrEmpty(c.TitleObject.Caption) ? string.Empty : " " + UserActions.Quote(c.TitleObject.Caption)))));
            for (int r = 1; r <= m.RowCount; r++)
                Client.Print("    " + r + (m.IsRowSelected(r) ? "*" : string.Empty) + ": " + string.Join(" | ", cols.Select(c => m.CellValue(c.UniqueID, r))));
        }

        private static void ShowGrid(string head, Grid g)
        {
            var cols = g.Columns.All.Where(c => c.Visible).ToList();
            Client.Print(head + " rows=" + g.Rows.Count + " columns: " + string.Join(" | ", cols.Select(c => c.UniqueID + " " + UserActions.Quote(c.TitleObject.Caption))));
            for (int r = 0; r < g.Rows.Count; r++)
                Client.Print("    " + r + (g.Rows.IsSelected(r) ? "*" : string.Empty) + ": " + string.Join(" | ", cols.Select(c => c.Text(r))));
        }
    }
}
