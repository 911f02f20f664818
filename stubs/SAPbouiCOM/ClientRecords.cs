// Stand-in for the ERP client's UI API (SAPbouiCOM): the records of a client screen (ClientScreens), read and
// written through the DI stand-in's object of the screen's type: the header from the header table's data
// source, the lines from the line tables' data sources; a settings screen of no object writes the fields it binds of
// its table's one record. A document screen saves its document as a draft (Save as Draft), and a draft opens in it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM
{
    internal static class ClientRecords
    {
        private static SAPbobsCOM.DiRecord New(ClientScreen s) =>
            (SAPbobsCOM.DiRecord)Db.Company.GetBusinessObject((SAPbobsCOM.BoObjectTypes)int.Parse(s.ObjectType, CultureInfo.InvariantCulture));

        private static void Check(int rc)
        {
            if (rc != 0) throw new ComException(Db.Company.GetLastErrorDescription());
        }

        /// <summary>The key as the header's key column takes it (a number or a code).</summary>
        private static object Key(ClientScreen s, SAPbobsCOM.DiRecord rec, string key) =>
            Db.Columns(s.Header).First(c => string.Equals(c.Name, rec.KeyColumn, StringComparison.OrdinalIgnoreCase)).Type == BoFieldsType.ft_Integer
                ? (object)int.Parse(key, CultureInfo.InvariantCulture) : key;

        private static SAPbobsCOM.DiRecord Get(ClientScreen s, string key)
        {
            var rec = New(s);
            if (!rec.Load(Key(s, rec, key))) throw new ComException(Db.Company.GetLastErrorDescription());
            return rec;
        }

        /// <summary>The form's record into the object: the header's values (a record read keeps its key), and the lines that hold more than user fields' defaults
        /// (a draft's lines go to its own lines table).</summary>
        private static void Fill(Form form, ClientScreen s, SAPbobsCOM.DiRecord rec, bool draft = false)
        {
            var main = FormData.MainSource(form);
            if (main != null && main.Size > 0)
                foreach (var p in main.Records[Math.Min(main.Offset, main.Size - 1)])
                    if (!(rec.Row.ContainsKey(p.Key) && string.Equals(p.Key, rec.KeyColumn, StringComparison.OrdinalIgnoreCase)) && (p.Value.Length > 0 || rec.Row.ContainsKey(p.Key)))
                        rec.Row[p.Key] = p.Value.Length > 0 ? p.Value : null;
            foreach (var table in s.Lines)
            {
                var ds = form.DataSources.DBDataSources.Find(table);
                var lines = draft ? rec.LineSets.First() : rec.LineSets.FirstOrDefault(l => l.Table == table);
                if (ds == null || lines == null) continue;
                lines.Load(ds.Records.Where(r => r.Any(p => p.Value.Length > 0 && !p.Key.StartsWith("U_") && !string.Equals(p.Key, lines.KeyColumn, StringComparison.OrdinalIgnoreCase)))
                    .Select(r =>
                    {
                        var row = SAPbobsCOM.DiRecord.NewRow();
                        foreach (var p in r.Where(p => p.Value.Length > 0)) row[p.Key] = p.Value;
                        return row;
                    }).ToList());
            }
        }

        /// <summary>What the client shows on a new record before the add: the next number of the key, the object's default series.</summary>
        internal static void ShowNew(ClientScreen s, DBDataSource main)
        {
            foreach (var f in s.ShownOnNew)
                main.SetValue(f, 0, Values.ToText(f == "Series"
                    ? Db.Query("SELECT \"DfltSeries\" FROM \"ONNM\" WHERE \"ObjectCode\" = @p0", s.ObjectType).Rows.FirstOrDefault()?[0]
                    : Db.Query("SELECT COALESCE(MAX(" + Db.Quote(f) + "), 0) + 1 FROM " + Db.Quote(s.Header)).Rows[0][0]));
        }

        internal static string Add(Form form, ClientScreen s)
        {
            var rec = New(s);
            Fill(form, s, rec);
            ClientNumbers.Into(form, rec, s.Lines.FirstOrDefault());
            Check(rec.Add());
            ClientNumbers.Added(form);
            return Db.Company.GetNewObjectKey();
        }

        /// <summary>Save as Draft on a document screen in add mode: the document is written as a draft of the screen's object
        /// (ODRF/DRF1) and the screen shows a new document; when it cannot be written, the error and the document stay.</summary>
        internal static void SaveAsDraft(Form form)
        {
            if (form.Mode != BoFormMode.fm_ADD_MODE || !(ClientScreens.Of(form) is ClientScreen s) || !(New(s) is SAPbobsCOM.Documents)) return;
            foreach (var m in form.Items.All.Select(i => i.Specific).OfType<Matrix>()) m.FlushToDataSource();
            var draft = (SAPbobsCOM.Documents)Db.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oDrafts);
            Fill(form, s, draft, true);
            draft.DocObjectCode = (SAPbobsCOM.BoObjectTypes)int.Parse(s.ObjectType, CultureInfo.InvariantCulture);
            if (draft.Add() != 0)
            {
                form.App.StatusBar.Show(Db.Company.GetLastErrorDescription(), BoStatusBarMessageType.smt_Error);
                return;
            }
            form.Mode = BoFormMode.fm_ADD_MODE;
        }

        /// <summary>The screen of the document a draft stands for (the draft's object type); null when there is no such draft.</summary>
        internal static ClientScreen DraftScreen(string key) =>
            int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out int entry)
            && Db.Query("SELECT \"ObjType\" FROM \"ODRF\" WHERE \"DocEntry\" = @p0", entry).Rows.FirstOrDefault() is object[] row
                ? ClientScreens.ByObject(Values.ToText(row[0])) : null;

        /// <summary>A draft opens in its document's screen as a new document with the draft's header and lines (not the
        /// draft's own entry and number).</summary>
        internal static Form OpenDraft(Application app, ClientScreen s, string key)
        {
            var form = ClientScreens.Open(app, s);
            var draft = (SAPbobsCOM.Documents)Db.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oDrafts);
            if (form == null || form.Closed || !draft.GetByKey(int.Parse(key, CultureInfo.InvariantCulture))) return form;
            var main = FormData.MainSource(form);
            foreach (var f in main.FieldNames.Where(f => f != "DocEntry" && f != "DocNum" && draft.Row.ContainsKey(f)))
                main.SetValue(f, 0, Values.ToText(draft.Row[f]));
            var ds = form.DataSources.DBDataSources.Find(s.Lines.First());
            ds.Clear();
            foreach (var row in draft.LineSets.First().Rows)
            {
                ds.InsertRecord(ds.Size);
                foreach (var f in ds.FieldNames.Where(f => f != "DocEntry" && row.ContainsKey(f))) ds.SetValue(f, ds.Size - 1, Values.ToText(row[f]));
            }
            foreach (var m in form.Items.All.Select(i => i.Specific).OfType<Matrix>()) m.LoadFromDataSource();
            return form;
        }

        internal static string Update(Form form, ClientScreen s)
        {
            var main = FormData.MainSource(form);
            var probe = New(s);
            var key = main.GetValue(probe.KeyColumn, Math.Min(main.Offset, main.Size - 1)).Trim();
            var rec = Get(s, key);
            Fill(form, s, rec);
            Check(rec.Update());
            return key;
        }

        /// <summary>Reads the record into the form's header and line data sources.</summary>
        internal static void Read(Form form, ClientScreen s, string key)
        {
            var rec = Get(s, key);
            var main = FormData.MainSource(form);
            if (main != null)
            {
                main.Clear();
                main.InsertRecord(0);
                foreach (var f in main.FieldNames) main.SetValue(f, 0, rec.Row.TryGetValue(f, out var v) ? Values.ToText(v) : string.Empty);
            }
            foreach (var table in s.Lines)
            {
                var ds = form.DataSources.DBDataSources.Find(table);
                var lines = rec.LineSets.FirstOrDefault(l => l.Table == table);
                if (ds == null || lines == null) continue;
                ds.Clear();
                foreach (var row in lines.Rows)
                {
                    ds.InsertRecord(ds.Size);
                    foreach (var f in ds.FieldNames) ds.SetValue(f, ds.Size - 1, row.TryGetValue(f, out var v) ? Values.ToText(v) : string.Empty);
                }
            }
        }

        /// <summary>The batches a screen of no object lists (its OBTN data source: Batch Management) written through the DI
        /// stand-in's batch number details.</summary>
        internal static void WriteBatches(Form form)
        {
            var batches = form.DataSources.DBDataSources.Find("OBTN");
            if (batches == null) return;
            foreach (var m in form.Items.All.Select(i => i.Specific).OfType<Matrix>()) m.FlushToDataSource();
            var s = ClientScreens.ByObject("10000044");
            foreach (var r in batches.Records)
            {
                var rec = Get(s, r["AbsEntry"].Trim());
                foreach (var p in r.Where(p => rec.Row.ContainsKey(p.Key) && !string.Equals(p.Key, rec.KeyColumn, StringComparison.OrdinalIgnoreCase)))
                    rec.Row[p.Key] = p.Value.Length > 0 ? p.Value : null;
                Check(rec.Update());
            }
        }

        /// <summary>A settings screen of no object (Document Settings): the fields its items bind of its table's one record
        /// are written, no others.</summary>
        internal static void WriteSettings(Form form)
        {
            var s = ClientScreens.All.FirstOrDefault(c => c.FormType == form.TypeEx && c.ObjectType == null && c.Header != null);
            var header = s == null ? null : form.DataSources.DBDataSources.Find(s.Header);
            var fields = form.Items.All.Select(i => (i.Specific as ValueControl)?.DataBind).Where(b => b != null && b.DataBound && b.TableName == s?.Header).Select(b => b.Alias).Distinct().ToList();
            if (header == null || header.Size == 0 || fields.Count == 0) return;
            Db.Query("UPDATE " + Db.Quote(s.Header) + " SET " + string.Join(", ", fields.Select((f, i) => Db.Quote(f) + " = @p" + i)),
                fields.Select(f => header.GetValue(f, 0).TrimEnd()).Select(v => v.Length > 0 ? (object)v : null).ToArray());
        }

        internal static void Delete(ClientScreen s, string key) => Check(Get(s, key).Remove());

        /// <summary>The keys of the records whose header fields match what the user typed in find mode, in key order.</summary>
        internal static List<string> FindKeys(Form form, ClientScreen s)
        {
            var main = FormData.MainSource(form);
            var conditions = new Conditions();
            if (main != null && main.Size > 0)
                foreach (var p in main.Records[0].Where(p => p.Value.Trim().Length > 0))
                {
                    if (conditions.Count > 0) conditions.Item(conditions.Count - 1).Relationship = BoConditionRelationship.cr_AND;
                    var c = conditions.Add();
                    c.Alias = p.Key;
                    c.Operation = p.Value.Contains("*") ? BoConditionOperation.co_START : BoConditionOperation.co_EQUAL;
                    c.CondVal = p.Value.Trim().TrimEnd('*');
                }
            return Keys(s, Db.Select(s.Header, conditions, New(s).KeyColumn));
        }

        internal static List<string> AllKeys(ClientScreen s) => Keys(s, Db.Select(s.Header, new Conditions(), New(s).KeyColumn));

        private static List<string> Keys(ClientScreen s, DbResult result)
        {
            int at = result.Columns.FindIndex(c => string.Equals(c.Name, New(s).KeyColumn, StringComparison.OrdinalIgnoreCase));
            return result.Rows.Select(r => Values.ToText(r[at])).ToList();
        }

        /// <summary>The key as the client gives it in ObjectKey: XML with the object's key element.</summary>
        internal static string ObjectKeyXml(ClientScreen s, string key) =>
            string.IsNullOrEmpty(key) ? string.Empty
            : "<?xml version=\"1.0\" encoding=\"UTF-16\" ?><" + s.Name + "Params><" + s.KeyName + ">" + System.Security.SecurityElement.Escape(key) + "</" + s.KeyName + "></" + s.Name + "Params>";
    }
}
