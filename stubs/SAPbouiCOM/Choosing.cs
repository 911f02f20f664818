// Stand-in for the ERP client's UI API (SAPbouiCOM): the user picking a record in a choose-from-list.
using System;
using System.Linq;

namespace SAPbouiCOM
{
    internal static class Choosing
    {
        /// <summary>Choose-from-list before; unless stopped, the record with that key (within the list's conditions)
        /// is looked up in the list the item names after the before handlers; after, with the chosen rows in SelectedObjects; the item takes the chosen value.</summary>
        internal static void Choose(Form form, Item item, string col, int row, string value)
        {
            string cflUid = ListOf(item, col);
            if (string.IsNullOrEmpty(cflUid))
            {
                Client.Error("item " + item.UniqueID + (col.Length > 0 ? " column " + col : string.Empty) + " has no choose-from-list");
                return;
            }
            var cfl = form.ChooseFromLists.Find(cflUid);
            if (cfl == null)
            {
                Client.Error("no choose-from-list " + cflUid + " on form " + form.UniqueID);
                return;
            }
            // The user's click into a matrix cell to open its list gives that cell the focus; a row the matrix does not show has no cell.
            if (row > 0 && item.Specific is Matrix m)
            {
                if (row > m.RowCount) { Client.Error("no row " + row + " in matrix " + item.UniqueID + " (rows 1 to " + m.RowCount + ")"); return; }
                m.SetCellFocus(row, m.Columns.All.ToList().FindIndex(c => c.UniqueID == col));
            }
            var before = (ChooseFromListEventClass)ItemEvent.For(form, BoEventTypes.et_CHOOSE_FROM_LIST, true, item.UniqueID, col, row);
            before.ChooseFromListUID = cflUid;
            if (!form.App.RaiseItemEvent(form.UniqueID, before))
            {
                Client.Print("REFUSED: CHOOSE_FROM_LIST " + form.UniqueID + " " + item.UniqueID);
                return;
            }
            // A handler may point the item at another list in the before event: that list opens.
            if (ListOf(item, col) is string opened && opened != cflUid && form.ChooseFromLists.Find(opened) is ChooseFromList other)
            {
                cflUid = opened;
                cfl = other;
            }
            var chosen = ObjectLists.Lookup(cfl, value);
            if (chosen == null || chosen.Rows.Count == 0)
            {
                Client.Error("no record " + value + " in list " + cflUid + " (object " + cfl.ObjectType + ")");
                return;
            }
            var after = (ChooseFromListEventClass)ItemEvent.For(form, BoEventTypes.et_CHOOSE_FROM_LIST, false, item.UniqueID, col, row);
            after.ChooseFromListUID = cflUid;
            after.SelectedObjects = chosen;
            after.ItemChanged = true;
            form.App.RaiseItemEvent(form.UniqueID, after);
            Fill(form, item, col, row, chosen);
        }

        /// <summary>The picker of an edit text: choose-from-list before; the list stays open for the user's choose.</summary>
        internal static void Open(Form form, Item item)
        {
            if (!UserActions.Raise(form, BoEventTypes.et_PICKER_CLICKED, true, item.UniqueID)) return;
            UserActions.Raise(form, BoEventTypes.et_PICKER_CLICKED, false, item.UniqueID);
            string cflUid = ListOf(item, string.Empty);
            if (string.IsNullOrEmpty(cflUid)) return;
            var before = (ChooseFromListEventClass)ItemEvent.For(form, BoEventTypes.et_CHOOSE_FROM_LIST, true, item.UniqueID);
            before.ChooseFromListUID = cflUid;
            if (form.App.RaiseItemEvent(form.UniqueID, before))
                Client.Print("LIST " + cflUid + " open: choose " + form.UniqueID + " " + item.UniqueID + " <value>");
        }

        private static string ListOf(Item item, string col)
        {
            switch (item.Specific)
            {
                case EditText e: return e.ChooseFromListUID;
                case Button b: return b.ChooseFromListUID;
                case Matrix m: return m.Columns.Find(col)?.ChooseFromListUID;
                case Grid g: return (g.Columns.All.FirstOrDefault(c => c.UniqueID == col) as EditTextColumn)?.ChooseFromListUID;
            }
            return null;
        }

        /// <summary>With a ChooseFromListAlias, the client writes the chosen record's field into the edit text or cell.</summary>
        private static void Fill(Form form, Item item, string col, int row, DataTable chosen)
        {
            string alias = null;
            if (item.Specific is EditText e) alias = e.ChooseFromListAlias;
            else if (item.Specific is Matrix m) alias = m.Columns.Find(col)?.ChooseFromListAlias;
            else if (item.Specific is Grid g) alias = (g.Columns.All.FirstOrDefault(c => c.UniqueID == col) as EditTextColumn)?.ChooseFromListAlias;
            if (string.IsNullOrEmpty(alias)) return;
            string v;
            try
            {
                v = Values.ToText((object)chosen.GetValue(alias, 0));
            }
            catch (Exception)
            {
                return;
            }
            if (item.Specific is EditText edit) edit.Value = v;
            else if (item.Specific is Matrix mx && row >= 1 && row <= mx.RowCount)
            {
                mx.SetCellValue(col, row, v);
                ClientScreens.LineTyped(form, mx, mx.Columns.Find(col), row);
            }
            else if (item.Specific is Grid gr && row >= 0 && row < gr.Rows.Count) gr.DataTable.SetValue(col, row, v);
            UserActions.Changed(form, item.AffectsFormMode);
        }
    }
}
