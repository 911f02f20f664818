// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's serial and batch numbers screens of a document's
// lines in add mode. A receiving document (goods receipt PO, A/P invoice, goods receipt, inventory opening balance) gets its numbers typed (serial
// numbers 21, batch numbers 41); an issuing one (goods issue, delivery, A/R invoice, goods return, A/P credit memo) picks
// them from the item's stock in the line's warehouse (serial selection 25, batch selection 42). A screen lists the lines
// of serial (else batch) managed items (SBDR: item, quantity, numbers given, line, warehouse); selecting a line shows its
// numbers. The numbers stay with the document, line by line, and go into its lines' serial and batch numbers when it is
// added through the DI stand-in (which writes OSRN/OBTN, their quantities and the inventory transaction log).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM
{
    internal static class ClientNumbers
    {
        /// <summary>A numbers screen: the item field of the items it serves, its lines matrix, the matrix of the shown line's
        /// numbers, the column of a number, the column of its quantity (none: one each), and whether it issues.</summary>
        private sealed class Kind
        {
            internal ClientScreen Screen;
            internal string Managed, Lines, Numbers, Number, Quantity;
            internal bool Issue;
        }

        /// <summary>An open numbers screen: its document, whether the document's Add waits for its OK, and the line shown (SBDR row).</summary>
        private sealed class Shown
        {
            internal Form Document;
            internal Kind Kind;
            internal bool Adding;
            internal int Row = -1;
        }

        internal static readonly ClientScreen SerialNumbers = new ClientScreen { Name = "SerialNumbers", FormType = "21", Title = "Serial Number Selection" };
        internal static readonly ClientScreen BatchNumbers = new ClientScreen { Name = "BatchNumbers", FormType = "41", Title = "Batch Number Setup" };
        internal static readonly ClientScreen IssueSerialNumbers = new ClientScreen { Name = "IssueSerialNumbers", FormType = "25", Title = "Serial Numbers - Selection" };
        internal static readonly ClientScreen IssueBatchNumbers = new ClientScreen { Name = "IssueBatchNumbers", FormType = "42", Title = "Batch Number Selection" };

        private static readonly Kind[] Receiving =
        {
            new Kind { Screen = SerialNumbers, Managed = "ManSerNum", Lines = "43", Numbers = "3", Number = "54" },
            new Kind { Screen = BatchNumbers, Managed = "ManBtchNum", Lines = "35", Numbers = "3", Number = "2", Quantity = "5" },
        };

        private static readonly Kind[] Issuing =
        {
            new Kind { Screen = IssueSerialNumbers, Managed = "ManSerNum", Lines = "3", Numbers = "5", Number = "0", Issue = true },
            new Kind { Screen = IssueBatchNumbers, Managed = "ManBtchNum", Lines = "3", Numbers = "5", Number = "0", Quantity = "3", Issue = true },
        };

        private static readonly Dictionary<Form, Shown> Screens = new Dictionary<Form, Shown>();

        /// <summary>The numbers given per document form: (screen form type, line number) to the rows of the numbers matrix.</summary>
        private static readonly Dictionary<Form, Dictionary<(string, string), List<Dictionary<string, string>>>> Given =
            new Dictionary<Form, Dictionary<(string, string), List<Dictionary<string, string>>>>();

        /// <summary>The menu entries (Batch/Serial Numbers) that open the screens of the active document's lines.</summary>
        internal static readonly string[] Menus = { "5946", "6034" };

        private static double Number(string text) =>
            double.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

        private static List<Dictionary<string, string>> Of(Form document, Kind kind, string line) =>
            Given.TryGetValue(document, out var given) && given.TryGetValue((kind.Screen.FormType, line), out var rows) ? rows : new List<Dictionary<string, string>>();

        private static double Total(IEnumerable<Dictionary<string, string>> rows, Kind kind) =>
            kind.Quantity == null ? rows.Count() : rows.Sum(r => Number(r[kind.Quantity]));

        /// <summary>Opens the numbers screen of the document's serial (else batch) managed lines. On the document's Add
        /// (adding) only a kind whose numbers fall short opens, the kinds after the one just confirmed (after).</summary>
        internal static Form Open(Application app, Form document, bool adding, string after = null)
        {
            var s = ClientScreens.Of(document);
            var kinds = s == null ? null : new[] { "143", "141", "721", "1474000005" }.Contains(s.FormType) ? Receiving
                : new[] { "720", "140", "133", "182", "181" }.Contains(s.FormType) ? Issuing : null;
            if (kinds == null || document.Mode != BoFormMode.fm_ADD_MODE) return null;
            foreach (var m in document.Items.All.Select(i => i.Specific).OfType<Matrix>()) m.FlushToDataSource();
            var lines = document.DataSources.DBDataSources.Item(s.Lines[0]);
            foreach (var kind in after == null ? kinds : kinds.SkipWhile(k => k.Screen.FormType != after).Skip(1))
            {
                var rows = Enumerable.Range(0, lines.Size).Where(i => Db.Query("SELECT 1 FROM \"OITM\" WHERE \"ItemCode\" = @p0 AND \"" + kind.Managed + "\" = 'Y'",
                    lines.GetValue("ItemCode", i).Trim()).Rows.Count > 0).ToList();
                if (rows.Count == 0 || adding && rows.All(i => Total(Of(document, kind, lines.GetValue("LineNum", i).Trim()), kind) >= Number(lines.GetValue("Quantity", i))))
                    continue;
                var form = ClientScreens.Open(app, kind.Screen);
                Screens[form] = new Shown { Document = document, Kind = kind, Adding = adding };
                var sbdr = form.DataSources.DBDataSources.Item("SBDR");
                sbdr.Clear();
                foreach (var i in rows)
                {
                    sbdr.InsertRecord(sbdr.Size);
                    foreach (var (to, from) in new[] { ("ItemCode", "ItemCode"), ("DocQuan", "Quantity"), ("LineNum", "LineNum"), ("WhseCode", "WhsCode") })
                        sbdr.SetValue(to, sbdr.Size - 1, lines.GetValue(from, i));
                    sbdr.SetValue("TotalCreat", sbdr.Size - 1, Total(Of(document, kind, lines.GetValue("LineNum", i).Trim()), kind).ToString(CultureInfo.InvariantCulture));
                }
                var list = (Matrix)form.Items.Item(kind.Lines).Specific;
                list.LoadFromDataSource();
                list.SelectRow(1, true, false);
                return form;
            }
            return null;
        }

        /// <summary>A line selected on a numbers screen: the numbers of the line shown are kept, the line's own are shown
        /// (on a receiving screen with an empty row to type in; on the batch selection with the batches it can take).</summary>
        internal static void Selected(Matrix m, int row)
        {
            if (!Screens.TryGetValue(m.Form, out var shown) || m.Item.UniqueID != shown.Kind.Lines || shown.Row == row - 1) return;
            var form = m.Form;
            Keep(form);
            shown.Row = row - 1;
            var sbdr = form.DataSources.DBDataSources.Item("SBDR");
            var numbers = (Matrix)form.Items.Item(shown.Kind.Numbers).Specific;
            numbers.Clear();
            foreach (var r in Of(shown.Document, shown.Kind, sbdr.GetValue("LineNum", shown.Row).Trim()))
            {
                numbers.AddRow();
                foreach (var p in r) numbers.rows[numbers.RowCount - 1][p.Key] = p.Value;
            }
            if (!shown.Kind.Issue) numbers.AddRow();
            if (shown.Kind.Screen != IssueBatchNumbers) return;
            var available = form.DataSources.DataTables.Item("Available");
            available.Rows.Clear();
            foreach (var (number, _, quantity, b) in Stock(shown.Kind, sbdr.GetValue("ItemCode", shown.Row).Trim(), sbdr.GetValue("WhseCode", shown.Row).Trim()))
            {
                available.Rows.Add();
                foreach (var c in available.Columns.Cast<DataColumn>())
                    available.SetValue(c.Name, available.Rows.Count - 1, c.Name == "SYS_81" ? b["ItemCode"] : c.Name == "Quantity" ? quantity : b.TryGetValue(c.Name, out var v) ? v : null);
            }
            ((Matrix)form.Items.Item("4").Specific).LoadFromDataSource();
        }

        /// <summary>The item's serials or batches in stock in the warehouse, in the order they came in: number, system number,
        /// quantity and the number's own fields.</summary>
        private static IEnumerable<(string, int, double, Dictionary<string, object>)> Stock(Kind kind, string item, string whs)
        {
            string master = kind.Quantity == null ? "OSRN" : "OBTN", quantities = kind.Quantity == null ? "OSRQ" : "OBTQ";
            var result = Db.Query("SELECT Q.\"Quantity\" AS \"InStock\", B.* FROM \"" + master + "\" B JOIN \"" + quantities + "\" Q ON Q.\"MdAbsEntry\" = B.\"AbsEntry\" "
                + "WHERE B.\"ItemCode\" = @p0 AND Q.\"WhsCode\" = @p1 AND Q.\"Quantity\" > 0 ORDER BY B.\"SysNumber\"", item, whs);
            foreach (var r in result.Rows)
            {
                var b = result.Columns.Select((c, i) => (c.Name, r[i])).GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.First().Item2);
                yield return (Values.ToText(b["DistNumber"]), Convert.ToInt32(b["SysNumber"]), Convert.ToDouble(b["InStock"]), b);
            }
        }

        /// <summary>Keeps the numbers of the line shown with the document; the line's numbers given follow.</summary>
        internal static void Keep(Form form)
        {
            if (!Screens.TryGetValue(form, out var shown) || shown.Row < 0) return;
            var sbdr = form.DataSources.DBDataSources.Item("SBDR");
            var numbers = (Matrix)form.Items.Item(shown.Kind.Numbers).Specific;
            var rows = numbers.rows.Where(r => r[shown.Kind.Number].Trim().Length > 0).Select(r => new Dictionary<string, string>(r)).ToList();
            if (!Given.ContainsKey(shown.Document)) Given[shown.Document] = new Dictionary<(string, string), List<Dictionary<string, string>>>();
            Given[shown.Document][(shown.Kind.Screen.FormType, sbdr.GetValue("LineNum", shown.Row).Trim())] = rows;
            var total = Total(rows, shown.Kind).ToString(CultureInfo.InvariantCulture);
            sbdr.SetValue("TotalCreat", shown.Row, total);
            var list = (Matrix)form.Items.Item(shown.Kind.Lines).Specific;
            if (list.Columns.All.FirstOrDefault(c => c.DataBind.Alias == "TotalCreat") is Column column) list.SetCellValue(column.UniqueID, shown.Row + 1, total);
        }

        /// <summary>A value set in a cell of a receiving screen's numbers: the screen goes to update mode; on the serial numbers
        /// screen (21) a value in its last row gives a new empty row below it.</summary>
        internal static void Typed(Matrix m, int row, string value)
        {
            if (!Screens.TryGetValue(m.Form, out var shown) || m.Item.UniqueID != shown.Kind.Numbers || shown.Kind.Issue) return;
            UserActions.Changed(m.Form, true);
            if (shown.Kind.Screen == SerialNumbers && row == m.RowCount && !string.IsNullOrEmpty(value)) m.AddRow();
        }

        /// <summary>The selection screens' Automatic Selection (25: 4, 42: 16): the line shown takes the numbers in stock it
        /// still needs, first in first out, that no line of the document has taken; the screen goes to update mode.</summary>
        internal static void Pressed(Form form, string uid)
        {
            if (!Screens.TryGetValue(form, out var shown) || shown.Row < 0 || uid != (shown.Kind.Screen == IssueSerialNumbers ? "4" : shown.Kind.Screen == IssueBatchNumbers ? "16" : null)) return;
            var sbdr = form.DataSources.DBDataSources.Item("SBDR");
            var numbers = (Matrix)form.Items.Item(shown.Kind.Numbers).Specific;
            var line = sbdr.GetValue("LineNum", shown.Row).Trim();
            var taken = new HashSet<string>((Given.TryGetValue(shown.Document, out var given) ? given.Where(p => p.Key.Item1 == shown.Kind.Screen.FormType && p.Key.Item2 != line).SelectMany(p => p.Value) : Enumerable.Empty<Dictionary<string, string>>())
                .Concat(numbers.rows).Select(r => r[shown.Kind.Number]));
            double need = Number(sbdr.GetValue("DocQuan", shown.Row)) - Total(numbers.rows, shown.Kind);
            foreach (var (number, sys, quantity, _) in Stock(shown.Kind, sbdr.GetValue("ItemCode", shown.Row).Trim(), sbdr.GetValue("WhseCode", shown.Row).Trim()).ToList())
            {
                if (need <= 0) break;
                if (taken.Contains(number)) continue;
                numbers.AddRow();
                numbers.SetCellValue(shown.Kind.Number, numbers.RowCount, number);
                numbers.SetCellValue(shown.Kind.Quantity ?? "1", numbers.RowCount, shown.Kind.Quantity == null ? sys.ToString(CultureInfo.InvariantCulture) : Math.Min(need, quantity).ToString(CultureInfo.InvariantCulture));
                need -= shown.Kind.Quantity == null ? 1 : Math.Min(need, quantity);
                UserActions.Changed(form, true);
            }
        }

        /// <summary>OK on a numbers screen: in update mode it keeps the line's numbers (Update); else it closes, and the
        /// document waiting for it opens its next numbers screen or is added. False when that add failed.</summary>
        internal static bool? Ok(Form form)
        {
            if (!Screens.TryGetValue(form, out var shown)) return null;
            Keep(form);
            if (form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                form.SetModeQuietly(BoFormMode.fm_OK_MODE);
                return true;
            }
            if (!shown.Adding || shown.Document.Closed) return true;
            shown.Adding = false;
            if (Open(form.App, shown.Document, true, shown.Kind.Screen.FormType) != null) return true;
            var added = FormData.AddDocument(shown.Document);
            shown.Adding = !added;
            return added;
        }

        /// <summary>Whether a numbers screen opened on the document's Add is open: the Add waits for it.</summary>
        internal static bool Waiting(Form document) => Screens.Any(p => p.Value.Document == document && p.Value.Adding && !p.Key.Closed);

        /// <summary>The numbers given for the document's lines into the DI object's lines (by line number): serial numbers
        /// (a receipt's typed number, manufacturer's number and lot; an issue's system number) and batches with their quantity
        /// (and a receipt's expiry date, status and user fields). The document's numbers are dropped once it is added.</summary>
        internal static void Into(Form document, SAPbobsCOM.DiRecord rec, string table)
        {
            if (!Given.TryGetValue(document, out var given)) return;
            var lines = rec.LineSets.FirstOrDefault(l => l.Table == table);
            foreach (var row in lines?.Rows ?? Enumerable.Empty<Dictionary<string, object>>())
                foreach (var kind in Receiving.Concat(Issuing))
                {
                    if (!given.TryGetValue((kind.Screen.FormType, Values.ToText(row.TryGetValue("LineNum", out var n) ? n : null).Trim()), out var numbers) || numbers.Count == 0) continue;
                    SAPbobsCOM.DiLines nested = kind.Quantity == null ? (SAPbobsCOM.DiLines)new SAPbobsCOM.SerialNumbers() : new SAPbobsCOM.BatchNumbers();
                    nested.Load(numbers.Select(r =>
                    {
                        var v = SAPbobsCOM.DiLines.NewRow();
                        if (kind.Quantity != null)
                        {
                            v["BatchNumber"] = r[kind.Number];
                            v["Quantity"] = Number(r[kind.Quantity]);
                            if (!kind.Issue && Values.ToDateText(r["10"]) is string d && d.Length == 8) v["ExpiryDate"] = DateTime.ParseExact(d, "yyyyMMdd", CultureInfo.InvariantCulture);
                            if (!kind.Issue) foreach (var c in r.Where(c => c.Key == "9" || c.Key.StartsWith("U_"))) v[c.Key == "9" ? "Status" : c.Key] = c.Value;
                        }
                        else if (kind.Issue) v["SystemSerialNumber"] = (int)Number(r["1"]);
                        else
                        {
                            v["InternalSerialNumber"] = r["54"];
                            v["ManufacturerSerialNumber"] = r["1"];
                            v["BatchID"] = r["53"];
                        }
                        if (kind.Quantity == null) v["Quantity"] = 1d;
                        return v;
                    }).ToList());
                    row["\u0001" + (kind.Quantity == null ? "SerialNumbers" : "BatchNumbers")] = nested;
                }
        }

        internal static void Added(Form document) => Given.Remove(document);
    }
}
