// Stand-in for the ERP client's UI API (SAPbouiCOM): a form's data sources (DB data sources bound to
// tables, user data sources, data tables filled by queries).

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM
{
    /// <summary>The data sources of a form.</summary>
    public partial class DataSource
    {
        internal DataSource(Form form)
        {
            DBDataSources = new DBDataSources(form);
            UserDataSources = new UserDataSources();
            DataTables = new DataTables(form);
        }

        public DBDataSources DBDataSources { get; }
        public UserDataSources UserDataSources { get; }
        public DataTables DataTables { get; }
    }

    public partial class DBDataSources : IEnumerable
    {
        private readonly Form form;
        private readonly List<DBDataSource> sources = new List<DBDataSource>();

        internal DBDataSources(Form form)
        {
            this.form = form;
        }

        public int Count => sources.Count;

        /// <summary>Adds a data source for a table (a user table is named with its '@').</summary>
        public DBDataSource Add(string TableName)
        {
            var existing = Find(TableName);
            if (existing != null) return existing;
            var ds = new DBDataSource(TableName);
            sources.Add(ds);
            return ds;
        }

        public DBDataSource Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= sources.Count) throw new ComException("DBDataSource - Invalid index: " + i);
                return sources[i];
            }
            var ds = Find(Convert.ToString(Index));
            if (ds == null) throw new ComException("DBDataSource - Not found: " + Index + " (form " + form.TypeEx + ")");
            return ds;
        }

        public IEnumerator GetEnumerator() => sources.ToList().GetEnumerator();

        internal DBDataSource Find(string table) =>
            sources.FirstOrDefault(s => string.Equals(s.TableName, table, StringComparison.OrdinalIgnoreCase));

        internal IEnumerable<DBDataSource> All => sources;
    }

    /// <summary>The records of a table that a form shows, read with Query and kept in memory until written.</summary>
    public partial class DBDataSource
    {
        private List<string> fieldNames;
        private Dictionary<string, string> newRecord;
        private readonly List<Dictionary<string, string>> records = new List<Dictionary<string, string>>();

        internal DBDataSource(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
        public int Size => records.Count;
        public int Offset { get; set; }

        public DBFields Fields => new DBFields(this);

        internal IReadOnlyList<string> FieldNames
        {
            get
            {
                if (fieldNames == null) fieldNames = Db.Columns(TableName).Select(c => c.Name).ToList();
                return fieldNames;
            }
        }

        /// <summary>Reads the table's records that meet the conditions (all records when none).</summary>
        public void Query(Conditions Conditions = null)
        {
            var result = Db.Select(TableName, Conditions);
            fieldNames = result.Columns.Select(c => c.Name).ToList();
            records.Clear();
            foreach (var row in result.Rows)
            {
                var rec = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < result.Columns.Count; i++)
                    rec[result.Columns[i].Name] = Values.ToText(row[i]);
                records.Add(rec);
            }
            Offset = 0;
        }

        public string GetValue(object Index, int RecordNumber)
        {
            var field = FieldName(Index);
            if (RecordNumber < 0 || RecordNumber >= records.Count)
                throw new ComException("DBDataSource - Record out of range: " + RecordNumber + " (" + TableName + ", size " + records.Count + ")");
            return records[RecordNumber].TryGetValue(field, out var v) ? v : string.Empty;
        }

        public void SetValue(object Index, int RecordNumber, string NewVal)
        {
            var field = FieldName(Index);
            if (RecordNumber < 0 || RecordNumber >= records.Count)
                throw new ComException("DBDataSource - Record out of range: " + RecordNumber + " (" + TableName + ", size " + records.Count + ")");
            records[RecordNumber][field] = NewVal ?? string.Empty;
        }

        /// <summary>Inserts a new record at the position (the end when past it), its fields as the client gives them.</summary>
        public void InsertRecord(int RecordNumber) => InsertRecord(RecordNumber, false);

        /// <summary>Inserts a record, all fields empty (a find's) or as the client gives a new one.</summary>
        internal void InsertRecord(int RecordNumber, bool empty)
        {
            var rec = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (newRecord == null) newRecord = Db.NewRecord(TableName);
            foreach (var f in FieldNames) rec[f] = !empty && newRecord.TryGetValue(f, out var v) ? v : string.Empty;
            if (RecordNumber < 0 || RecordNumber > records.Count) records.Add(rec);
            else records.Insert(RecordNumber, rec);
        }

        public void RemoveRecord(int RecordNumber)
        {
            if (RecordNumber < 0 || RecordNumber >= records.Count)
                throw new ComException("DBDataSource - Record out of range: " + RecordNumber);
            records.RemoveAt(RecordNumber);
            if (Offset >= records.Count) Offset = Math.Max(0, records.Count - 1);
        }

        public void Clear()
        {
            records.Clear();
            Offset = 0;
        }

        internal IReadOnlyList<Dictionary<string, string>> Records => records;

        private string FieldName(object index)
        {
            if (index is int i)
            {
                if (i < 0 || i >= FieldNames.Count) throw new ComException("DBDataSource - Invalid field index: " + i);
                return FieldNames[i];
            }
            var name = Convert.ToString(index);
            var found = FieldNames.FirstOrDefault(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase));
            if (found == null) throw new ComException("DBDataSource - Invalid field name: " + name + " (" + TableName + ")");
            return found;
        }
    }

    public partial class DBFields
    {
        private readonly DBDataSource source;

        internal DBFields(DBDataSource source)
        {
            this.source = source;
        }

        public int Count => source.FieldNames.Count;

        public DBField Item(object Index)
        {
            if (Index is int i) return new DBField(source.FieldNames[i]);
            var name = Convert.ToString(Index);
            var found = source.FieldNames.FirstOrDefault(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase));
            if (found == null) throw new ComException("DBDataSource - Invalid field name: " + name);
            return new DBField(found);
        }
    }

    public partial class DBField
    {
        internal DBField(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public partial class UserDataSources : IEnumerable
    {
        private readonly List<UserDataSource> sources = new List<UserDataSource>();

        public int Count => sources.Count;

        public UserDataSource Add(string UID, BoDataType DataType, int Length = 0)
        {
            if (Find(UID) != null) throw new ComException("UserDataSource - Already exists: " + UID);
            var uds = new UserDataSource(UID, DataType, Length);
            sources.Add(uds);
            return uds;
        }

        public UserDataSource Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= sources.Count) throw new ComException("UserDataSource - Invalid index: " + i);
                return sources[i];
            }
            var uds = Find(Convert.ToString(Index));
            if (uds == null) throw new ComException("UserDataSource - Not found: " + Index);
            return uds;
        }

        public IEnumerator GetEnumerator() => sources.ToList().GetEnumerator();

        internal UserDataSource Find(string uid) => sources.FirstOrDefault(s => s.UID == uid);
    }

    /// <summary>A value of the form not bound to a table.</summary>
    public partial class UserDataSource
    {
        private string value = string.Empty;

        internal UserDataSource(string uid, BoDataType type, int length)
        {
            UID = uid;
            DataType = type;
            Length = length;
            // As in the client, a whole-number source not yet set reads 0 (readers Convert.ToInt32 it).
            if (type == BoDataType.dt_SHORT_NUMBER || type == BoDataType.dt_LONG_NUMBER) value = "0";
        }

        public string UID { get; }
        public BoDataType DataType { get; }
        public int Length { get; }

        /// <summary>The value in the client's raw form (dates yyyyMMdd, numbers with a point).</summary>
        public string Value
        {
            get => value;
            set => this.value = value ?? string.Empty;
        }

        /// <summary>The value as set or shown; dates are taken in the raw or the shown form.</summary>
        public string ValueEx
        {
            get => value;
            set => this.value = DataType == BoDataType.dt_DATE ? Values.ToDateText(value) : (value ?? string.Empty);
        }
    }

    public partial class DataTables : IEnumerable
    {
        private readonly Form form;
        private readonly List<DataTable> tables = new List<DataTable>();

        internal DataTables(Form form)
        {
            this.form = form;
        }

        public int Count => tables.Count;

        public DataTable Add(string UID)
        {
            if (Find(UID) != null) throw new ComException("DataTable - Already exists: " + UID);
            var dt = new DataTable(UID);
            tables.Add(dt);
            return dt;
        }

        public DataTable Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= tables.Count) throw new ComException("DataTable - Invalid index: " + i);
                return tables[i];
            }
            var dt = Find(Convert.ToString(Index));
            if (dt == null) throw new ComException("DataTable - Not found: " + Index + " (form " + form.TypeEx + ")");
            return dt;
        }

        public IEnumerator GetEnumerator() => tables.ToList().GetEnumerator();

        internal DataTable Find(string uid) => tables.FirstOrDefault(t => t.UniqueID == uid);
    }

    /// <summary>Conversions between the typed values of the stand-in and the client's text form.</summary>
    internal static class Values
    {
        /// <summary>The date of an empty date value, as the client (and the DI API) give it.</summary>
        internal static readonly DateTime NoDate = new DateTime(1899, 12, 30);

        internal static string ToText(object v)
        {
            switch (v)
            {
                case null: return string.Empty;
                case DBNull _: return string.Empty;
                case string s: return s;
                case DateTime d: return d <= NoDate ? string.Empty : d.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                case double dbl: return dbl.ToString("0.######", CultureInfo.InvariantCulture);
                case decimal dec: return dec.ToString("0.######", CultureInfo.InvariantCulture);
                case float f: return f.ToString("0.######", CultureInfo.InvariantCulture);
                case bool b: return b ? "Y" : "N";
                case IFormattable fm: return fm.ToString(null, CultureInfo.InvariantCulture);
            }
            return v.ToString();
        }

        /// <summary>A date in the raw client form yyyyMMdd, from the raw or a readable form.</summary>
        internal static string ToDateText(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;
            s = s.Trim();
            if (s.Length == 8 && s.All(char.IsDigit)) return s;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
                return d.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return s;
        }

        internal static DateTime ParseDate(string s)
        {
            s = ToDateText(s);
            if (s.Length == 8 && DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                return d;
            return NoDate;
        }

        /// <summary>A date as the client shows it: in the company's date format (as the DI API writes it).</summary>
        internal static string ShownDate(string s)
        {
            var d = ParseDate(s);
            if (d == NoDate) return string.Empty;
            var bridge = (SAPbobsCOM.SBObob)Db.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);
            return Convert.ToString(bridge.Format_DateToString(d).Fields.Item(0).Value);
        }

        internal static double ParseDouble(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return 0;
            return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d
                : double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out d) ? d : 0;
        }
    }
}

// Stand-in for the ERP client's UI API (SAPbouiCOM): the names under which the plant maintenance
// screens hold a form's data sources (DataSources).
namespace SAPbouiCOM
{
    public interface DataSources
    {
        DBDataSources DBDataSources { get; }
        UserDataSources UserDataSources { get; }
        DataTables DataTables { get; }
    }

    public partial class DataSource : DataSources
    {
    }
}
