// Stand-in for the ERP client's UI API (SAPbouiCOM): what the client does when the user acts on a form
// (types, picks, ticks, presses, chooses, right-clicks), with the item events before and after.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal static class UserActions
    {
        /// <summary>Raises an item event; false when a handler stopped it (BubbleEvent = false).</summary>
        internal static bool Raise(Form form, BoEventTypes type, bool before, string item = "", string col = "", int row = -1,
            bool itemChanged = false, bool success = true, Action<ItemEvent> fill = null)
        {
            var e = ItemEvent.For(form, type, before, item, col, row);
            e.ItemChanged = itemChanged;
            if (!before) e.ActionSuccess = success;
            fill?.Invoke(e);
            bool bubble = form.App.RaiseItemEvent(form.UniqueID, e);
            if (before && !bubble) Client.Print("REFUSED: " + Name(type) + " " + form.UniqueID + (item.Length > 0 ? " " + item : string.Empty));
            return bubble;
        }

        internal static string Name(BoEventTypes type) => type.ToString().Substring(3);

        /// <summary>The form changes to update mode when the user changes a value of a shown record.</summary>
        internal static void Changed(Form form, bool affectsMode)
        {
            if (affectsMode && form.Mode == BoFormMode.fm_OK_MODE)
                form.SetModeQuietly(BoFormMode.fm_UPDATE_MODE);
        }

        private static void Focus(Form form, Item item)
        {
            if (form.ActiveItem == item.UniqueID) return;
            var previous = form.ActiveItem;
            form.ActiveItem = item.UniqueID;
            if (!string.IsNullOrEmpty(previous) && form.Items.Find(previous) != null)
                Raise(form, BoEventTypes.et_LOST_FOCUS, false, previous);
            Raise(form, BoEventTypes.et_GOT_FOCUS, false, item.UniqueID);
        }

        /// <summary>Whether the user can act on the item, or in its cell (column and row, if given): with a typed value refused
        /// elsewhere on the form, the client validates it again first (as the cursor leaves it), and while it is refused nothing
        /// else happens; Cancel (2) leaves the record.</summary>
        internal static bool Revalidated(Form form, Item item, string col = null, int row = -1)
        {
            var at = form.Refused.GetValueOrDefault();
            if (form.Refused == null || at.Item == item.UniqueID && (col == null ? at.Col.Length == 0 : at.Col == col && at.Row == row)
                || item.UniqueID == "2" && item.Specific is Button) return true;
            if (!Raise(form, BoEventTypes.et_VALIDATE, true, at.Item, at.Col, at.Row, true)) return false;
            form.Refused = null;
            Raise(form, BoEventTypes.et_VALIDATE, false, at.Item, at.Col, at.Row, true);
            return true;
        }

        private static bool Usable(Item item)
        {
            if (!item.Visible || !item.Enabled)
            {
                Client.Error("item " + item.UniqueID + " is " + (item.Visible ? "disabled" : "hidden"));
                return false;
            }
            if (!item.OnPane(item.Form.PaneLevel))
            {
                Client.Error("item " + item.UniqueID + " is on panes " + item.FromPane + "-" + item.ToPane + "; the form shows pane " + item.Form.PaneLevel);
                return false;
            }
            return true;
        }

        /// <summary>Types into an edit text, picks a combo value, ticks a check box or option button.</summary>
        internal static void Set(Form form, Item item, string value)
        {
            if (!Usable(item)) return;
            switch (item.Specific)
            {
                case EditText edit:
                    Focus(form, item);
                    edit.Value = value;
                    Changed(form, item.AffectsFormMode);
                    form.Refused = (item.UniqueID, string.Empty, -1);
                    if (!Raise(form, BoEventTypes.et_VALIDATE, true, item.UniqueID, itemChanged: true)) break;
                    form.Refused = null;
                    Raise(form, BoEventTypes.et_VALIDATE, false, item.UniqueID, itemChanged: true);
                    break;
                case ComboBox combo:
                    var vv = combo.ValidValues.Find(value, BoSearchKey.psk_ByValue) ?? combo.ValidValues.Find(value, BoSearchKey.psk_ByDescription);
                    if (vv == null)
                    {
                        Client.Error("no value " + value + " in combo box " + item.UniqueID + " (" +
                            string.Join(", ", combo.ValidValues.Cast<ValidValue>().Select(v => v.Value)) + ")");
                        return;
                    }
                    Focus(form, item);
                    if (!Raise(form, BoEventTypes.et_COMBO_SELECT, true, item.UniqueID, itemChanged: true)) return;
                    combo.Select(vv.Value, BoSearchKey.psk_ByValue);
                    Changed(form, item.AffectsFormMode);
                    Raise(form, BoEventTypes.et_COMBO_SELECT, false, item.UniqueID, itemChanged: true);
                    break;
                case ButtonCombo bc:
                    var bv = bc.ValidValues.Find(value, BoSearchKey.psk_ByValue) ?? bc.ValidValues.Find(value, BoSearchKey.psk_ByDescription);
                    if (bv == null)
                    {
                        Client.Error("no value " + value + " in button combo " + item.UniqueID);
                        return;
                    }
                    if (!Raise(form, BoEventTypes.et_COMBO_SELECT, true, item.UniqueID, itemChanged: true)) return;
                    bc.Select(bv.Value, BoSearchKey.psk_ByValue);
                    Raise(form, BoEventTypes.et_COMBO_SELECT, false, item.UniqueID, itemChanged: true);
                    break;
                case CheckBox check:
                    bool on = IsOn(value, check.ValOn);
                    if (check.Checked == on) return;
                    Press(form, item, BoCellClickType.ct_Regular);
                    break;
                case OptionBtn option:
                    if (!IsOn(value, option.ValOn) || option.Selected) return;
                    Press(form, item, BoCellClickType.ct_Regular);
                    break;
                default:
                    Client.Error("item " + item.UniqueID + " (" + item.Type + ") takes no value: use press");
                    break;
            }
        }

        private static bool IsOn(string value, string valOn)
        {
            var v = (value ?? string.Empty).Trim().ToLowerInvariant();
            return v == (valOn ?? "Y").ToLowerInvariant() || v == "y" || v == "yes" || v == "1" || v == "true" || v == "on" || v == "checked";
        }

        /// <summary>Presses an item: click and item-pressed events before and after, with the client's own action between
        /// (a folder shows its pane, a check box toggles, button 1 adds/updates/finds, button 2 closes); no item-pressed
        /// event follows a click that closes the form.</summary>
        internal static void Press(Form form, Item item, BoCellClickType clickType)
        {
            if (!Usable(item)) return;
            string uid = item.UniqueID;
            if (!Raise(form, BoEventTypes.et_CLICK, true, uid)) return;
            Raise(form, BoEventTypes.et_CLICK, false, uid);
            if (form.Closed) return;
            if (clickType == BoCellClickType.ct_Double)
            {
                if (Raise(form, BoEventTypes.et_DOUBLE_CLICK, true, uid))
                    Raise(form, BoEventTypes.et_DOUBLE_CLICK, false, uid);
            }
            if (item.Specific is Folder folder && folder.Selected)
                return;
            if (!Raise(form, BoEventTypes.et_ITEM_PRESSED, true, uid)) return;
            bool success = true;
            var modeBefore = form.Mode;
            switch (item.Specific)
            {
                case Folder f:
                    f.Select();
                    break;
                case CheckBox c:
                    c.Checked = !c.Checked;
                    Changed(form, item.AffectsFormMode);
                    break;
                case OptionBtn o:
                    o.Select();
                    Changed(form, item.AffectsFormMode);
                    break;
                case Button _:
                case ButtonCombo _:
                    if (uid == "1" && form.Yes != null) form.Yes();
                    else if (uid == "1" || uid == ClientScreens.Of(form)?.FindButton) success = FormData.Ok(form);
                    else ClientNumbers.Pressed(form, uid);
                    break;
                case LinkedButton link:
                    OpenLinked(form, item, link);
                    break;
            }
            if (form.Closed) return;
            Raise(form, BoEventTypes.et_ITEM_PRESSED, false, uid, success: success);
            if (uid == "2" && item.Specific is Button && !form.Closed)
                FormModes.CloseForm(form, raiseBefore: true);
            else if (uid == "1" && item.Specific is Button && success && ClientScreens.ReportOf(form) is ClientScreen report)
                ClientScreens.Open(form.App, report);
            else if (uid == "1" && item.Specific is Button && success && modeBefore == BoFormMode.fm_OK_MODE)
                FormModes.CloseForm(form, raiseBefore: true);
        }

        private static void OpenLinked(Form form, Item item, LinkedButton link)
        {
            var target = form.Items.Find(item.LinkTo);
            string key = target?.Specific is EditText e ? e.Value : target?.Specific is ComboBox c ? c.Value : string.Empty;
            OpenObject(form.App, link, key);
        }

        /// <summary>The linked record opens on its client screen; for an object whose screen the stand-in lacks, what would open is printed.</summary>
        private static void OpenObject(Application app, LinkedButton link, string key)
        {
            string type = link.LinkedObject != BoLinkedObject.lf_None ? ((int)link.LinkedObject).ToString() : link.LinkedObjectType;
            if (ClientScreens.ByObject(type) is ClientScreen screen)
            {
                ClientScreens.Open(app, screen, key);
                return;
            }
            string obj = link.LinkedObject != BoLinkedObject.lf_None ? link.LinkedObject.ToString() : link.LinkedObjectType;
            Client.Print("OPEN " + obj + " " + key);
        }

        /// <summary>Sets a matrix or grid cell with the events of typing, picking or ticking there.</summary>
        internal static void SetCell(Form form, Item item, string col, int row, string value)
        {
            if (!Usable(item)) return;
            if (item.Specific is Matrix m)
            {
                var column = m.Columns.Find(col);
                if (column == null) { Client.Error("no column " + col + " in matrix " + item.UniqueID); return; }
                if (row < 1 || row > m.RowCount) { Client.Error("no row " + row + " in matrix " + item.UniqueID + " (rows 1 to " + m.RowCount + ")"); return; }
                if (!column.Editable || !column.Visible) { Client.Error("column " + col + " is not editable"); return; }
                // The client numbers a matrix's columns by their place: the first, the row number column ('#', 'RowNo', ...), is 0.
                if (!m.CommonSetting.GetCellEditable(row, m.Columns.All.ToList().IndexOf(column))) { Client.Error("cell " + col + " " + row + " is not editable"); return; }
                // The cell being typed has the focus.
                m.SetCellFocus(row, m.Columns.All.ToList().IndexOf(column));
                CellEvents(form, item, col, row, value, column.Type, Db.Offered(column), column.ValOn, column.ValOff,
                    () => m.CellValue(col, row), v => m.SetCellValue(col, row, v), column.AffectsFormMode);
                ClientScreens.LineTyped(form, m, column, row);
                ClientNumbers.Typed(m, row, m.CellValue(col, row));
                return;
            }
            if (item.Specific is Grid g)
            {
                var column = g.Columns.All.FirstOrDefault(c => c.UniqueID == col);
                if (column == null) { Client.Error("no column " + col + " in grid " + item.UniqueID); return; }
                if (row < 0 || row >= g.Rows.Count) { Client.Error("no row " + row + " in grid " + item.UniqueID + " (rows 0 to " + (g.Rows.Count - 1) + ")"); return; }
                if (!column.Editable || !column.Visible) { Client.Error("column " + col + " is not editable"); return; }
                var type = column is ComboBoxColumn ? BoFormItemTypes.it_COMBO_BOX : column is CheckBoxColumn ? BoFormItemTypes.it_CHECK_BOX : BoFormItemTypes.it_EDIT;
                CellEvents(form, item, col, row, value, type, column is ComboBoxColumn combo ? Db.Offered(combo) : null, "Y", "N",
                    () => column.Text(row), v => column.SetText(row, v), column.AffectsFormMode);
                return;
            }
            Client.Error("item " + item.UniqueID + " is not a matrix or grid");
        }

        private static void CellEvents(Form form, Item item, string col, int row, string Value, BoFormItemTypes type, ValidValues valid,
            string valOn, string valOff, Func<string> get, Action<string> set, bool affectsMode)
        {
            string uid = item.UniqueID;
            switch (type)
            {
                case BoFormItemTypes.it_COMBO_BOX:
                    var vv = valid?.Find(Value, BoSearchKey.psk_ByValue) ?? valid?.Find(Value, BoSearchKey.psk_ByDescription);
                    if (vv == null) { Client.Error("no value " + Value + " in column " + col); return; }
                    if (!Raise(form, BoEventTypes.et_COMBO_SELECT, true, uid, col, row, true)) return;
                    set(vv.Value);
                    Changed(form, affectsMode);
                    Raise(form, BoEventTypes.et_COMBO_SELECT, false, uid, col, row, true);
                    return;
                case BoFormItemTypes.it_CHECK_BOX:
                    bool on = IsOn(Value, valOn);
                    if ((get() == valOn) == on) return;
                    if (!Raise(form, BoEventTypes.et_CLICK, true, uid, col, row)) return;
                    Raise(form, BoEventTypes.et_CLICK, false, uid, col, row);
                    if (!Raise(form, BoEventTypes.et_ITEM_PRESSED, true, uid, col, row)) return;
                    set(on ? valOn : valOff);
                    Changed(form, affectsMode);
                    Raise(form, BoEventTypes.et_ITEM_PRESSED, false, uid, col, row);
                    return;
            }
            set(Value);
            Changed(form, affectsMode);
            form.Refused = (uid, col, row);
            if (!Raise(form, BoEventTypes.et_VALIDATE, true, uid, col, row, true)) return;
            form.Refused = null;
            Raise(form, BoEventTypes.et_VALIDATE, false, uid, col, row, true);
        }

        /// <summary>The row header of a matrix or grid pressed: click before and after, and the row is selected; on a matrix
        /// the click and then item pressed before and after are on its row number column (its first column), as the client raises them.</summary>
        internal static void SelectRow(Item item, int row)
        {
            var form = item.Form;
            if (!Usable(item)) return;
            if (item.Specific is Matrix m)
            {
                if (row < 1 || row > m.RowCount) { Client.Error("no row " + row + " in matrix " + item.UniqueID + " (rows 1 to " + m.RowCount + ")"); return; }
                string header = m.Columns.Count > 0 ? m.Columns.Item(0).UniqueID : string.Empty;
                if (!Raise(form, BoEventTypes.et_CLICK, true, item.UniqueID, header, row)) return;
                m.SelectRow(row, true, false);
                ClientScreens.RowChosen(form, item, row);
                Raise(form, BoEventTypes.et_CLICK, false, item.UniqueID, header, row);
                if (Raise(form, BoEventTypes.et_ITEM_PRESSED, true, item.UniqueID, header, row))
                    Raise(form, BoEventTypes.et_ITEM_PRESSED, false, item.UniqueID, header, row);
                return;
            }
            if (item.Specific is Grid g)
            {
                if (row < 0 || row >= g.Rows.Count) { Client.Error("no row " + row + " in grid " + item.UniqueID + " (rows 0 to " + (g.Rows.Count - 1) + ")"); return; }
                if (!Raise(form, BoEventTypes.et_CLICK, true, item.UniqueID, "RowsHeader", row)) return;
                g.Rows.SelectedRows.Clear();
                g.Rows.SelectedRows.Add(row);
                Raise(form, BoEventTypes.et_CLICK, false, item.UniqueID, "RowsHeader", row);
                if (Raise(form, BoEventTypes.et_ITEM_PRESSED, true, item.UniqueID, "RowsHeader", row))
                    Raise(form, BoEventTypes.et_ITEM_PRESSED, false, item.UniqueID, "RowsHeader", row);
                return;
            }
            Client.Error("item " + item.UniqueID + " has no rows");
        }

        /// <summary>Clicks a matrix or grid cell: click events before and after; a matrix row gets selected.</summary>
        internal static void ClickCell(Item item, string col, int row, BoCellClickType type)
        {
            var form = item.Form;
            if (!Raise(form, BoEventTypes.et_CLICK, true, item.UniqueID, col, row)) return;
            if (item.Specific is Matrix m && m.SelectionMode != BoMatrixSelect.ms_None && row >= 1 && row <= m.RowCount)
            {
                m.SelectRow(row, true, false);
                ClientScreens.RowChosen(form, item, row);
            }
            if (item.Specific is Grid g && g.SelectionMode != BoMatrixSelect.ms_None && row >= 0)
            {
                g.Rows.SelectedRows.Clear();
                g.Rows.SelectedRows.Add(row);
            }
            Raise(form, BoEventTypes.et_CLICK, false, item.UniqueID, col, row);
            if (type == BoCellClickType.ct_Double && Raise(form, BoEventTypes.et_DOUBLE_CLICK, true, item.UniqueID, col, row))
                Raise(form, BoEventTypes.et_DOUBLE_CLICK, false, item.UniqueID, col, row);
            if (type == BoCellClickType.ct_Linked && Raise(form, BoEventTypes.et_MATRIX_LINK_PRESSED, true, item.UniqueID, col, row))
            {
                Raise(form, BoEventTypes.et_MATRIX_LINK_PRESSED, false, item.UniqueID, col, row);
                if (item.Specific is Matrix lm && lm.Columns.Find(col)?.ExtendedObject is LinkedButton cl && (cl.LinkedObject != BoLinkedObject.lf_None || !string.IsNullOrEmpty(cl.LinkedObjectType)))
                    OpenObject(form.App, cl, lm.CellValue(col, row));
            }
        }

        /// <summary>Right click on an item (or cell): the right-click event before; unless stopped, the form's and the client's
        /// right-click entries are listed, and the menu stays open for the user's pick (see PicksFromMenu, CloseMenu).
        /// A right click on a matrix cell puts the cursor in that cell; on a matrix without a row clicked (an empty one), in the matrix.</summary>
        internal static void RightClick(Form form, Item item, string col, int row)
        {
            var info = new ContextMenuInfo
            {
                FormUID = form.UniqueID, ItemUID = item?.UniqueID ?? string.Empty, ColUID = col ?? string.Empty, Row = row,
                EventType = BoEventTypes.et_RIGHT_CLICK, BeforeAction = true, TypeEx = form.Type,
            };
            if (item?.Specific is Matrix m && row > 0)
                m.SetCellFocus(row, m.Columns.All.ToList().FindIndex(c => c.UniqueID == col));
            else if (item?.Specific is Matrix)
                form.ActiveItem = item.UniqueID;
            if (!form.App.RaiseRightClickEvent(info))
            {
                Client.Print("REFUSED: RIGHT_CLICK " + form.UniqueID);
                return;
            }
            var entries = ClientMenus.ContextEntries(form.App, form).ToList();
            Client.Print("CONTEXT MENU: " + (entries.Count == 0 ? "(empty)" : string.Join(" | ", entries.Select(m => m.UID + " " + Quote(m.String)))));
            menuForm = form;
            menuInfo = info;
        }

        private static Form menuForm;
        private static ContextMenuInfo menuInfo;

        /// <summary>Whether picking the menu entry (on the form named, if one is) is a pick from the right-click menu that is open.</summary>
        internal static bool PicksFromMenu(Application app, string uid, string formUid)
        {
            if (menuForm == null || menuForm.App != app || menuForm.Closed) return false;
            if (!string.IsNullOrEmpty(formUid) && app.Forms.Find(formUid) != menuForm) return false;
            return Offered(ClientMenus.ContextEntries(app, menuForm)).Any(m => m.UID == uid);
        }

        private static IEnumerable<MenuItem> Offered(IEnumerable<MenuItem> entries) =>
            entries.SelectMany(m => new[] { m }.Concat(m.Type == BoMenuType.mt_POPUP ? Offered(m.SubMenus.List) : Enumerable.Empty<MenuItem>()));

        /// <summary>The right-click menu closes (after a pick, or as the user does anything else): the right-click event after.</summary>
        internal static void CloseMenu(Application app)
        {
            var form = menuForm;
            var info = menuInfo;
            menuForm = null;
            menuInfo = null;
            if (form == null || form.App != app || form.Closed) return;
            form.App.RaiseRightClickEvent(new ContextMenuInfo
            {
                FormUID = info.FormUID, ItemUID = info.ItemUID, ColUID = info.ColUID, Row = info.Row,
                EventType = BoEventTypes.et_RIGHT_CLICK, BeforeAction = false, ActionSuccess = true, TypeEx = form.Type,
            });
        }

        /// <summary>The golden arrow of an edit text or matrix cell: link pressed before and after, then the linked record opens.</summary>
        internal static void Link(Form form, Item item, string col, int row)
        {
            if (item.Specific is Matrix || item.Specific is Grid)
            {
                ClickCell(item, col, row, BoCellClickType.ct_Linked);
                return;
            }
            var linked = form.Items.All.FirstOrDefault(i => i.Specific is LinkedButton && i.LinkTo == item.UniqueID);
            if (linked != null)
            {
                Press(form, linked, BoCellClickType.ct_Regular);
                return;
            }
            if (item.Specific is LinkedButton)
            {
                Press(form, item, BoCellClickType.ct_Regular);
                return;
            }
            Client.Error("item " + item.UniqueID + " has no link");
        }

        /// <summary>A key pressed (its character code, with the modifier keys held) in an item or a matrix cell: the key-down events before and after.</summary>
        internal static void Key(Form form, Item item, string col, int row, int ch, BoModifiersEnum mod)
        {
            Action<ItemEvent> fill = e => { e.CharPressed = ch; e.Modifiers = mod; };
            if (Raise(form, BoEventTypes.et_KEY_DOWN, true, item.UniqueID, col, row, fill: fill))
                Raise(form, BoEventTypes.et_KEY_DOWN, false, item.UniqueID, col, row, fill: fill);
        }

        internal static string Quote(string s) => "\"" + (s ?? string.Empty).Replace("\"", "\\\"") + "\"";
    }
}
