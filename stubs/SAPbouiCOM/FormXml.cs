// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's batch XML for forms and menus, in the shape the
// add-on's code writes and reads:
//   Application/forms/action[@type add|update|remove]/form[@uid @FormType @title @mode @pane @visible @ObjectType
//     @left @top @width @height @client_width @client_height]
//     datasources/dbdatasources/action/datasource[@tablename]
//     datasources/userdatasources/action/datasource[@uid @type (BoDataType) @size]
//     datasources/DataTables/DataTable[@Uid] with Query text, or Columns/Column[@Uid @Type @MaxLength]
//     ChooseFromListCollection/action/ChooseFromList[@UniqueID @ObjectType @MultiSelection] (conditions/Condition)
//     items/action[@type]/item[@uid @type (BoFormItemTypes) @left @top @width @height @visible @enabled
//       @from_pane @to_pane @linkto @description @AffectsFormMode]
//       AutoManagedAttribute/Attribute[@id (BoAutoManagedAttr) @modeOk @modeUpdate @modeAdd @modeFind @modeView (BoModeVisualBehavior)]
//       specific[@caption @ChooseFromListUID @ChooseFromListAlias @val_on @val_off @pane @linkedObject @DataTable]
//         databind[@databound @table @alias] (no table: a user data source named by alias; @DataTable: that data table's column alias)
//         ValidValues/action[@type]/ValidValue[@value @description]
//         columns/action[@type]/column[@uid @type @title @editable @visible @width @val_on @val_off
//           @ChooseFromListUID @ChooseFromListAlias] with databind, ValidValues, ExtendedObject[@linkedObject]
//       (a grid: specific[@DataTable]/columns/action/column[@uid @type (BoGridColumnType) @editable @ChooseFromListUID @ChooseFromListAlias]
//        with a combo column's ValidValues, for its data table's columns)
//     DataBrowser[@BrowseBy], Settings[@Enabled @MatrixUID], Menus/action[@type add]/Menu[@UniqueID @String] (the form's right-click entries)
//   Application/Menus/action[@type add|update|remove]/Menu[@UniqueID @FatherUID @String @Type @Position @Enabled @Checked @Image]
// Element and attribute names are matched without regard to case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    internal static class FormXml
    {
        internal static void LoadBatch(Application app, string xml)
        {
            var root = Parse(xml);
            LoadForms(app, root, null);
            foreach (var menus in Children(root, "Menus"))
                foreach (var action in Children(menus, "action"))
                    foreach (var menu in action.Descendants().Where(e => Is(e, "Menu")))
                        Menu(app, Attr(action, "type") ?? "add", menu);
        }

        internal static List<Form> LoadForms(Application app, string xml, FormCreationParams creation)
        {
            return LoadForms(app, Parse(xml), creation);
        }

        private static XElement Parse(string xml)
        {
            try
            {
                return XElement.Parse(xml);
            }
            catch (Exception e)
            {
                throw new ComException("XML - Invalid batch: " + e.Message);
            }
        }

        private static List<Form> LoadForms(Application app, XElement root, FormCreationParams creation)
        {
            var loaded = new List<Form>();
            var toShow = new List<Form>();
            foreach (var forms in Is(root, "forms") ? new[] { root } : Children(root, "forms"))
                foreach (var action in Children(forms, "action"))
                {
                    var type = (Attr(action, "type") ?? "add").ToLowerInvariant();
                    foreach (var x in Children(action, "form"))
                    {
                        if (type == "add")
                        {
                            var form = AddForm(app, x, creation);
                            loaded.Add(form);
                            toShow.Add(form);
                        }
                        else
                        {
                            var uid = Attr(x, "uid");
                            var form = app.Forms.All.FirstOrDefault(f => f.UniqueID == uid);
                            if (form == null) throw new ComException("Form - Invalid Form: " + uid);
                            if (type == "remove") FormModes.CloseForm(form, raiseBefore: false);
                            else
                            {
                                Fill(form, x);
                                loaded.Add(form);
                            }
                        }
                    }
                }
            foreach (var form in toShow) app.Forms.Show(form);
            return loaded;
        }

        private static Form AddForm(Application app, XElement x, FormCreationParams creation)
        {
            var uid = creation?.UniqueID ?? Attr(x, "uid");
            var typeEx = creation?.FormType ?? Attr(x, "FormType") ?? Attr(x, "type");
            if (!string.IsNullOrEmpty(uid) && app.Forms.All.Any(f => f.UniqueID == uid))
                throw new ComException("Form - Already exists [66000-11]: " + uid);
            var form = app.Forms.Create(uid, typeEx);
            var objectType = creation?.ObjectType ?? Attr(x, "ObjectType");
            if (!string.IsNullOrEmpty(objectType)) form.SetBusinessObject(objectType);
            if (creation != null) form.BorderStyle = creation.BorderStyle;
            form.Modal = creation?.Modality ?? false;
            try
            {
                Fill(form, x);
                // The form of a business object holds one (empty) record from the start.
                if (form.BusinessObject != null && FormData.MainSource(form) is DBDataSource main && main.Size == 0) main.InsertRecord(0);
            }
            catch
            {
                app.Forms.Remove(form);
                throw;
            }
            if (Int(x, "mode") is int mode) form.Mode = (BoFormMode)mode;
            form.Visible = Bool(x, "visible") ?? true;
            return form;
        }

        /// <summary>Applies a form element: attributes, data sources, lists, items (add, update, remove).</summary>
        private static void Fill(Form form, XElement x)
        {
            if (Attr(x, "title") is string title) form.Title = title;
            if (Int(x, "left") is int l) form.Left = l;
            if (Int(x, "top") is int t) form.Top = t;
            if (Int(x, "width") is int w) form.Width = w;
            if (Int(x, "height") is int h) form.Height = h;
            if (Int(x, "client_width") is int cw) form.ClientWidth = cw;
            if (Int(x, "client_height") is int ch) form.ClientHeight = ch;
            if (Int(x, "pane") is int pane) form.PaneLevel = pane;
            if (Bool(x, "AutoManaged") is bool am) form.AutoManaged = am;
            if (Int(x, "SupportedModes") is int sm) form.SupportedModes = sm;
            if (Attr(x, "default_button") is string db) form.DefButton = db;
            if (Attr(x, "ObjectType") is string ot && !string.IsNullOrEmpty(ot) && form.BusinessObject == null) form.SetBusinessObject(ot);

            foreach (var ds in Children(x, "datasources"))
            {
                foreach (var dbs in Children(ds, "dbdatasources"))
                    foreach (var d in dbs.Descendants().Where(e => Is(e, "datasource")))
                        form.DataSources.DBDataSources.Add(Attr(d, "tablename") ?? Attr(d, "table"));
                foreach (var uds in Children(ds, "userdatasources"))
                    foreach (var d in uds.Descendants().Where(e => Is(e, "datasource")))
                    {
                        var id = Attr(d, "uid");
                        if (form.DataSources.UserDataSources.Find(id) == null)
                            form.DataSources.UserDataSources.Add(id, (BoDataType)(Int(d, "type") ?? (int)BoDataType.dt_SHORT_TEXT), Int(d, "size") ?? 254);
                    }
                foreach (var dts in Children(ds, "DataTables"))
                    foreach (var d in Children(dts, "DataTable"))
                    {
                        var id = Attr(d, "Uid") ?? Attr(d, "uid");
                        var dt = form.DataSources.DataTables.Find(id) ?? form.DataSources.DataTables.Add(id);
                        var query = Children(d, "Query").FirstOrDefault();
                        if (query != null && !string.IsNullOrWhiteSpace(query.Value)) dt.ExecuteQuery(query.Value);
                        else if (Children(d, "Columns").Any()) dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_All, d.ToString());
                    }
            }
            foreach (var coll in Children(x, "ChooseFromListCollection"))
                foreach (var c in coll.Descendants().Where(e => Is(e, "ChooseFromList")))
                {
                    var id = Attr(c, "UniqueID");
                    if (form.ChooseFromLists.Find(id) != null) continue;
                    var cfl = form.ChooseFromLists.Add(new ChooseFromListCreationParams
                    {
                        UniqueID = id, ObjectType = Attr(c, "ObjectType"), MultiSelection = Bool(c, "MultiSelection") ?? false,
                    });
                    var conds = Children(c, "conditions").FirstOrDefault();
                    if (conds != null)
                    {
                        var list = new Conditions();
                        list.LoadFromXML(new XElement("Conditions", conds.Elements()).ToString());
                        cfl.SetConditions(list);
                    }
                }
            foreach (var items in Children(x, "items"))
                foreach (var action in Children(items, "action"))
                {
                    var type = (Attr(action, "type") ?? "add").ToLowerInvariant();
                    foreach (var xi in Children(action, "item"))
                    {
                        var id = Attr(xi, "uid");
                        if (type == "remove") { if (form.Items.Find(id) != null) form.Items.Remove(id); continue; }
                        var item = form.Items.Find(id);
                        if (item == null)
                        {
                            if (type != "add") throw new ComException("Item - Invalid item: " + id);
                            item = form.Items.Add(id, (BoFormItemTypes)(Int(xi, "type") ?? (int)BoFormItemTypes.it_STATIC));
                        }
                        FillItem(item, xi);
                    }
                }
            foreach (var browser in Children(x, "DataBrowser"))
                form.BrowseBy = Attr(browser, "BrowseBy");
            // The form's own right-click menu entries (one entry per UID, shared by the forms that name it).
            foreach (var menus in Children(x, "Menus"))
                foreach (var action in Children(menus, "action").Where(a => (Attr(a, "type") ?? "add").ToLowerInvariant() == "add"))
                    foreach (var m in Children(action, "Menu"))
                    {
                        var uid = Attr(m, "UniqueID");
                        if (string.IsNullOrEmpty(uid) || form.Menu.Exists(uid)) continue;
                        if (form.App.MenuRegistry.TryGetValue(uid, out var shared)) form.Menu.List.Add(shared);
                        else form.Menu.AddEx(new MenuCreationParams { UniqueID = uid, String = Attr(m, "String") ?? string.Empty });
                    }
            foreach (var settings in Children(x, "Settings"))
            {
                if (Bool(settings, "Enabled") is bool en) form.Settings.Enabled = en;
                if (Attr(settings, "MatrixUID") is string mu) form.Settings.MatrixUID = mu;
            }
        }

        private static void FillItem(Item item, XElement x)
        {
            if (Int(x, "left") is int l) item.Left = l;
            if (Int(x, "top") is int t) item.Top = t;
            if (Int(x, "width") is int w) item.Width = w;
            if (Int(x, "height") is int h) item.Height = h;
            if (Bool(x, "visible") is bool v) item.Visible = v;
            if (Bool(x, "enabled") is bool e) item.Enabled = e;
            if (Int(x, "from_pane") is int fp) item.FromPane = fp;
            if (Int(x, "to_pane") is int tp) item.ToPane = tp;
            if (Attr(x, "linkto") is string lt) item.LinkTo = lt;
            if (Attr(x, "description") is string d) item.Description = d;
            if (Bool(x, "AffectsFormMode") is bool afm) item.AffectsFormMode = afm;
            foreach (var a in Children(x, "AutoManagedAttribute").SelectMany(m => Children(m, "Attribute")))
                foreach (var mode in new[] { ("modeOk", BoAutoFormMode.afm_Ok), ("modeUpdate", BoAutoFormMode.afm_Update), ("modeAdd", BoAutoFormMode.afm_Add),
                    ("modeFind", BoAutoFormMode.afm_Find), ("modeView", BoAutoFormMode.afm_View) })
                    if (Int(a, "id") is int id && Int(a, mode.Item1) is int value)
                        item.SetAutoManagedAttribute((BoAutoManagedAttr)id, (int)mode.Item2, (BoModeVisualBehavior)value);
            if (Bool(x, "disp_desc") is bool dd) item.DisplayDesc = dd;
            if (Bool(x, "right_just") is bool rj) item.RightJustified = rj;
            var s = Children(x, "specific").FirstOrDefault();
            if (s == null) return;
            var caption = Attr(s, "caption");
            switch (item.Specific)
            {
                case EditText edit:
                    if (Attr(s, "ChooseFromListUID") is string cu) edit.ChooseFromListUID = cu;
                    if (Attr(s, "ChooseFromListAlias") is string ca) edit.ChooseFromListAlias = ca;
                    if (Bool(s, "IsPassword") is bool pw) edit.IsPassword = pw;
                    Bind(edit.DataBind, s);
                    break;
                case ComboBox combo:
                    Bind(combo.DataBind, s);
                    ValidValues(combo.ValidValues, s);
                    Db.LoadFieldValidValues(combo);
                    break;
                case CheckBox check:
                    if (caption != null) check.Caption = caption;
                    if (Attr(s, "val_on") is string on && on.Length > 0) check.ValOn = on;
                    if (Attr(s, "val_off") is string off && off.Length > 0) check.ValOff = off;
                    Bind(check.DataBind, s);
                    break;
                case OptionBtn option:
                    if (caption != null) option.Caption = caption;
                    if (Attr(s, "val_on") is string oon && oon.Length > 0) option.ValOn = oon;
                    if (Attr(s, "val_off") is string ooff && ooff.Length > 0) option.ValOff = ooff;
                    Bind(option.DataBind, s);
                    break;
                case Button button:
                    if (caption != null) button.Caption = caption;
                    if (Attr(s, "ChooseFromListUID") is string bcu) button.ChooseFromListUID = bcu;
                    break;
                case ButtonCombo bc:
                    if (caption != null) bc.Caption = caption;
                    Bind(bc.DataBind, s);
                    ValidValues(bc.ValidValues, s);
                    break;
                case Folder folder:
                    if (caption != null) folder.Caption = caption;
                    if (Int(s, "pane") is int pane) folder.Pane = pane;
                    if (Attr(s, "GroupWith") is string gw) folder.GroupWith(gw);
                    Bind(folder.DataBind, s);
                    break;
                case StaticText st:
                    if (caption != null) st.Caption = caption;
                    break;
                case LinkedButton lb:
                    if (Int(s, "linkedObject") is int lo) lb.LinkedObject = (BoLinkedObject)lo;
                    if (Attr(s, "LinkedObjectType") is string lot) lb.LinkedObjectType = lot;
                    break;
                case PictureBox pic:
                    if (Attr(s, "picture") is string p) pic.Picture = p;
                    break;
                case Matrix matrix:
                    if (Int(s, "SelectionMode") is int msm) matrix.SelectionMode = (BoMatrixSelect)msm;
                    Columns(matrix, s);
                    break;
                case Grid grid:
                    if (Int(s, "SelectionMode") is int gsm) grid.SelectionMode = (BoMatrixSelect)gsm;
                    var dtu = Attr(s, "DataTable") ?? Children(s, "DataTable").Select(d => Attr(d, "Uid")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(dtu))
                        grid.DataTable = item.Form.DataSources.DataTables.Find(dtu) ?? item.Form.DataSources.DataTables.Add(dtu);
                    GridColumnTypes(grid, s);
                    break;
            }
        }

        /// <summary>A grid's columns (those of its data table) given a type (BoGridColumnType) or editable flag.</summary>
        private static void GridColumnTypes(Grid grid, XElement s)
        {
            foreach (var cols in Children(s, "columns"))
                foreach (var action in Children(cols, "action"))
                    foreach (var c in Children(action, "column"))
                    {
                        var col = grid.Columns.All.FirstOrDefault(g => g.UniqueID == Attr(c, "uid"));
                        if (col == null) continue;
                        if (Int(c, "type") is int t && (BoGridColumnType)t != col.Type)
                        {
                            col.Type = (BoGridColumnType)t;
                            col = grid.Columns.Item(col.UniqueID);
                        }
                        if (Bool(c, "editable") is bool e) col.Editable = e;
                        if (Attr(c, "ChooseFromListUID") is string cu && col is EditTextColumn ec) ec.ChooseFromListUID = cu;
                        if (Attr(c, "ChooseFromListAlias") is string ca && col is EditTextColumn ea) ea.ChooseFromListAlias = ca;
                        if (col is ComboBoxColumn cc) ValidValues(cc.ValidValues, c);
                    }
        }

        private static void Columns(Matrix matrix, XElement s)
        {
            foreach (var cols in Children(s, "columns"))
                foreach (var action in Children(cols, "action"))
                {
                    var type = (Attr(action, "type") ?? "add").ToLowerInvariant();
                    foreach (var c in Children(action, "column"))
                    {
                        var id = Attr(c, "uid");
                        if (type == "remove") { matrix.Columns.Remove(id); continue; }
                        var col = matrix.Columns.Find(id) ?? matrix.Columns.Add(id, (BoFormItemTypes)(Int(c, "type") ?? (int)BoFormItemTypes.it_EDIT));
                        if (Attr(c, "title") is string title) col.TitleObject.Caption = title;
                        if (Attr(c, "description") is string d) col.Description = d;
                        if (Bool(c, "editable") is bool e) col.Editable = e;
                        if (Bool(c, "visible") is bool v) col.Visible = v;
                        if (Int(c, "width") is int w) col.Width = w;
                        if (Bool(c, "disp_desc") is bool dd) col.DisplayDesc = dd;
                        if (Bool(c, "AffectsFormMode") is bool afm) col.AffectsFormMode = afm;
                        if (Attr(c, "val_on") is string on && on.Length > 0) col.ValOn = on;
                        if (Attr(c, "val_off") is string off && off.Length > 0) col.ValOff = off;
                        if (Attr(c, "ChooseFromListUID") is string cu) col.ChooseFromListUID = cu;
                        if (Attr(c, "ChooseFromListAlias") is string ca) col.ChooseFromListAlias = ca;
                        Bind(col.DataBind, c);
                        ValidValues(col.ValidValues, c);
                        var ext = Children(c, "ExtendedObject").FirstOrDefault();
                        if (ext != null && col.ExtendedObject is LinkedButton lb && Int(ext, "linkedObject") is int lo)
                            lb.LinkedObject = (BoLinkedObject)lo;
                    }
                }
        }

        private static void Bind(DataBind bind, XElement owner)
        {
            var b = Children(owner, "databind").FirstOrDefault();
            if (b == null) return;
            bool bound = Bool(b, "databound") ?? true;
            if (bound && Attr(b, "DataTable") is string dt && dt.Length > 0) { bind.Bind(dt, Attr(b, "alias") ?? string.Empty); return; }
            bind.SetBound(bound, Attr(b, "table") ?? string.Empty, Attr(b, "alias") ?? string.Empty);
        }

        private static void ValidValues(ValidValues values, XElement owner)
        {
            foreach (var vvs in Children(owner, "ValidValues"))
                foreach (var action in Children(vvs, "action"))
                {
                    var type = (Attr(action, "type") ?? "add").ToLowerInvariant();
                    foreach (var v in Children(action, "ValidValue"))
                    {
                        var value = Attr(v, "value") ?? string.Empty;
                        var existing = values.Find(value, BoSearchKey.psk_ByValue);
                        if (type == "remove") { if (existing != null) values.Remove(value, BoSearchKey.psk_ByValue); }
                        else if (existing == null) values.Add(value, Attr(v, "description") ?? string.Empty);
                    }
                }
        }

        private static void Menu(Application app, string actionType, XElement m)
        {
            var uid = Attr(m, "UniqueID");
            if (string.IsNullOrEmpty(uid)) return;
            var exists = app.Menus.Exists(uid);
            switch (actionType.ToLowerInvariant())
            {
                case "remove":
                    if (exists) app.Menus.RemoveEx(uid);
                    return;
                case "update":
                    if (!exists) throw new ComException("Menu - Not found: " + uid);
                    var item = app.Menus.Item(uid);
                    if (Attr(m, "String") is string text) item.String = text;
                    if (Bool(m, "Enabled") is bool en) item.Enabled = en;
                    if (Bool(m, "Checked") is bool ck) item.Checked = ck;
                    return;
            }
            if (exists) return;
            var father = Attr(m, "FatherUID");
            var list = string.IsNullOrEmpty(father) ? app.Menus.Item(ClientMenus.Modules).SubMenus
                : app.Menus.Exists(father) ? app.Menus.Item(father).SubMenus : null;
            if (list == null) throw new ComException("Menu - Father not found: " + father);
            list.AddEx(new MenuCreationParams
            {
                UniqueID = uid, String = Attr(m, "String") ?? string.Empty,
                Type = (BoMenuType)(Int(m, "Type") ?? 0), Position = Int(m, "Position") ?? -1,
                Enabled = Bool(m, "Enabled") ?? true, Checked = Bool(m, "Checked") ?? false, Image = Attr(m, "Image"),
            });
        }

        /// <summary>The form as the client writes it: Application/forms/action/form with its items.</summary>
        internal static string Write(Form form)
        {
            var items = form.Items.All.Select(i => new XElement("item",
                new XAttribute("uid", i.UniqueID), new XAttribute("type", (int)i.Type),
                new XAttribute("left", i.Left), new XAttribute("top", i.Top), new XAttribute("width", i.Width), new XAttribute("height", i.Height),
                new XAttribute("visible", i.Visible ? 1 : 0), new XAttribute("enabled", i.Enabled ? 1 : 0),
                new XAttribute("from_pane", i.FromPane), new XAttribute("to_pane", i.ToPane), new XAttribute("linkto", i.LinkTo),
                new XAttribute("description", i.Description), Specific(i)));
            // The stub writes only the form's attributes and its items, with no datasources,
            // ChooseFromListCollection, DataBrowser or Settings elements. The client's own form
            // XML, which can be saved and loaded again as a form definition, also carries the data
            // sources and these other parts, so reading back what this stub writes gives a form
            // without them.
            var x = new XElement("Application", new XElement("forms", new XElement("action", new XAttribute("type", "add"),
                new XElement("form",
                    new XAttribute("uid", form.UniqueID), new XAttribute("FormType", form.TypeEx), new XAttribute("type", form.Type),
                    new XAttribute("title", form.Title), new XAttribute("left", form.Left), new XAttribute("top", form.Top),
                    new XAttribute("width", form.Width), new XAttribute("height", form.Height),
                    new XAttribute("client_width", form.ClientWidth), new XAttribute("client_height", form.ClientHeight),
                    new XAttribute("mode", (int)form.Mode), new XAttribute("pane", form.PaneLevel),
                    new XAttribute("ObjectType", form.BusinessObject?.Type ?? string.Empty),
                    new XElement("items", new XElement("action", new XAttribute("type", "add"), items))))));
            return x.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>An item's specific element as the client writes it: caption, binding, valid values, columns.</summary>
        private static XElement Specific(Item item)
        {
            var s = new XElement("specific");
            object spec = item.Specific;
            string caption = spec is StaticText st ? st.Caption : spec is Button b ? b.Caption : spec is CheckBox c ? c.Caption
                : spec is Folder f ? f.Caption : spec is OptionBtn o ? o.Caption : spec is ButtonCombo bc ? bc.Caption : null;
            if (caption != null) s.Add(new XAttribute("caption", caption));
            if (spec is ValueControl vc) s.Add(Bind(vc.DataBind));
            var values = spec is ComboBox cb ? cb.ValidValues : spec is ButtonCombo bcv ? bcv.ValidValues : null;
            if (values != null) s.Add(ValidValuesXml(values));
            if (spec is Matrix m)
                s.Add(new XElement("columns", new XElement("action", new XAttribute("type", "add"), m.Columns.All.Select(col => new XElement("column",
                    new XAttribute("uid", col.UniqueID), new XAttribute("type", (int)col.Type), new XAttribute("title", col.TitleObject.Caption),
                    new XAttribute("editable", col.Editable ? 1 : 0), new XAttribute("visible", col.Visible ? 1 : 0), new XAttribute("width", col.Width),
                    Bind(col.DataBind), ValidValuesXml(col.ValidValues))))));
            return s;
        }

        private static XElement Bind(DataBind b) => new XElement("databind", new XAttribute("databound", b.DataBound ? 1 : 0),
            new XAttribute("table", b.TableName ?? string.Empty), new XAttribute("alias", b.Alias ?? string.Empty));

        private static XElement ValidValuesXml(ValidValues values) => new XElement("ValidValues", new XElement("action", new XAttribute("type", "add"),
            values.Cast<ValidValue>().Select(v => new XElement("ValidValue", new XAttribute("value", v.Value), new XAttribute("description", v.Description)))));

        private static bool Is(XElement e, string name) => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase);

        private static IEnumerable<XElement> Children(XElement e, string name) => e.Elements().Where(c => Is(c, name));

        private static string Attr(XElement e, string name) =>
            e.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))?.Value;

        private static int? Int(XElement e, string name)
        {
            var s = Attr(e, name);
            if (string.IsNullOrWhiteSpace(s)) return null;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)Math.Round(d) : null;
        }

        private static bool? Bool(XElement e, string name)
        {
            var s = Attr(e, name);
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim().ToLowerInvariant();
            return s == "1" || s == "true" || s == "y" || s == "yes" || s == "tyes";
        }
    }

    public partial class Form
    {
        /// <summary>The field the client browses records by (the form's DataBrowser).</summary>
        internal string BrowseBy { get; set; }
    }
}
