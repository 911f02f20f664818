// Stand-in for the ERP's DI API (SAPbobsCOM): the common ground of the business objects (items,
// documents, stock transfers, bills of materials, production orders ...): a header row and line
// rows of the client's tables, read by GetByKey and written by Add/Update, with user fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    /// <summary>Values of a row by column, as DI properties read and write them.</summary>
    internal static class RowValues
    {
        internal static T Get<T>(Dictionary<string, object> row, string column, T empty)
        {
            object v;
            if (row == null || !row.TryGetValue(column, out v) || v == null || v is DBNull)
            {
                return empty;
            }
            if (v is T t)
            {
                return t;
            }
            var target = typeof(T);
            if (target == typeof(BoYesNoEnum))
            {
                return (T)(object)(Convert.ToString(v) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO);
            }
            if (target.IsEnum)
            {
                return (T)Enum.ToObject(target, Convert.ToInt32(v, CultureInfo.InvariantCulture));
            }
            // A date given as text, as the client writes it (yyyyMMdd).
            if (target == typeof(DateTime) && v is string text)
            {
                return text.Trim().Length == 0 ? empty : (T)(object)DateTime.ParseExact(text.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture);
            }
            return (T)Convert.ChangeType(v, target, CultureInfo.InvariantCulture);
        }

        internal static object Store(object value)
        {
            if (value is BoYesNoEnum yn)
            {
                return yn == BoYesNoEnum.tYES ? "Y" : "N";
            }
            return value;
        }
    }

    /// <summary>A DI business object over a header table and, where it has them, line tables.</summary>
    public abstract partial class DiRecord
    {
        internal readonly Company Company;
        internal Dictionary<string, object> Row = NewRow();
        private readonly UserFields userFields;

        internal DiRecord(Company company)
        {
            Company = company;
            userFields = new UserFields(() => Row, () => HeaderTable);
        }

        internal static Dictionary<string, object> NewRow()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        internal abstract string HeaderTable { get; }
        internal abstract string KeyColumn { get; }

        /// <summary>The line collections and their tables; their rows carry the header's key.</summary>
        internal virtual IEnumerable<DiRowLines> LineSets
        {
            get { return Enumerable.Empty<DiRowLines>(); }
        }

        public UserFields UserFields
        {
            get { return userFields; }
        }

        internal T G<T>(string column, T empty = default(T))
        {
            return RowValues.Get(Row, column, empty);
        }

        internal void S(string column, object value)
        {
            Row[column] = RowValues.Store(value);
        }

        internal bool Load(object key)
        {
            var rows = Company.Step(f => Sql.Rows(f, "SELECT * FROM " + Sql.Q(HeaderTable) + " WHERE " + Sql.Q(KeyColumn) + " = @p0" + HeaderFilter(), key));
            if (rows.Count == 0)
            {
                Company.SetError(-2028, "No matching records found (" + HeaderTable + " " + key + ")");
                return false;
            }
            Row = rows[0];
            foreach (var lines in LineSets)
            {
                lines.Load(Company.Step(f => Sql.Rows(f, "SELECT * FROM " + Sql.Q(lines.Table) + " WHERE " + Sql.Q(lines.KeyColumn) + " = @p0 ORDER BY "
                    + Sql.Q(lines.OrderColumn), key)));
            }
            Company.ClearError();
            return true;
        }

        internal virtual string HeaderFilter()
        {
            return string.Empty;
        }

        /// <summary>Sets what Add fills by itself (keys, numbers, dates); returns the new key.</summary>
        internal virtual object BeforeAdd(NpgsqlCommandFactory f)
        {
            return G<object>(KeyColumn, null);
        }

        internal virtual void Check(NpgsqlCommandFactory f)
        {
        }

        internal virtual void AfterWrite(NpgsqlCommandFactory f, object key)
        {
        }

        /// <summary>What adding the object does besides writing its rows (stock, batches, serials).</summary>
        internal virtual void AfterAdd(NpgsqlCommandFactory f, object key)
        {
        }

        internal virtual string ObjectCode
        {
            get { return string.Empty; }
        }

        public int Add()
        {
            return Company.Run(f =>
            {
                object key = BeforeAdd(f);
                if (key == null || (key is string s && s.Length == 0))
                {
                    throw new DiException(-5002, "The key " + KeyColumn + " of " + HeaderTable + " is missing");
                }
                if (f.Scalar("SELECT 1 FROM " + Sql.Q(HeaderTable) + " WHERE " + Sql.Q(KeyColumn) + " = @p0", key) != null)
                {
                    throw new DiException(-2035, "This entry already exists in the following tables: " + HeaderTable + " " + key);
                }
                Check(f);
                Insert(f, HeaderTable, Row);
                WriteLines(f, key);
                AfterWrite(f, key);
                AfterAdd(f, key);
                Company.SetNewObject(ObjectCode, Convert.ToString(key, CultureInfo.InvariantCulture));
            });
        }

        public int Update()
        {
            return Company.Run(f =>
            {
                object key = G<object>(KeyColumn, null);
                if (key == null || f.Scalar("SELECT 1 FROM " + Sql.Q(HeaderTable) + " WHERE " + Sql.Q(KeyColumn) + " = @p0", key) == null)
                {
                    throw new DiException(-2028, "No matching records found (" + HeaderTable + " " + key + ")");
                }
                Check(f);
                var cols = new TableColumns(Company, HeaderTable);
                var names = Row.Keys.Where(k => cols.Types.ContainsKey(k) && !string.Equals(k, KeyColumn, StringComparison.OrdinalIgnoreCase)).ToList();
                if (names.Count > 0)
                {
                    var args = new List<object> { key };
                    args.AddRange(names.Select(n => cols.ToDb(cols.Exact(n), Row[n])));
                    f.Execute("UPDATE " + Sql.Q(HeaderTable) + " SET " + string.Join(", ", names.Select((n, i) => Sql.Q(cols.Exact(n)) + " = @p" + (i + 1)))
                        + " WHERE " + Sql.Q(KeyColumn) + " = @p0", args.ToArray());
                }
                foreach (var lines in LineSets)
                {
                    f.Execute("DELETE FROM " + Sql.Q(lines.Table) + " WHERE " + Sql.Q(lines.KeyColumn) + " = @p0", key);
                }
                WriteLines(f, key);
                AfterWrite(f, key);
            });
        }

        public int Remove()
        {
            // This stub deletes the header and line rows of any object, whereas the DI API refuses
            // Remove for many objects, such as posted sales and purchase documents, which must be
            // cancelled or closed instead.
            return Company.Run(f =>
            {
                object key = G<object>(KeyColumn, null);
                if (key == null || f.Execute("DELETE FROM " + Sql.Q(HeaderTable) + " WHERE " + Sql.Q(KeyColumn) + " = @p0", key) == 0)
                {
                    throw new DiException(-2028, "No matching records found (" + HeaderTable + " " + key + ")");
                }
                foreach (var lines in LineSets)
                {
                    f.Execute("DELETE FROM " + Sql.Q(lines.Table) + " WHERE " + Sql.Q(lines.KeyColumn) + " = @p0", key);
                }
            });
        }

        private void WriteLines(NpgsqlCommandFactory f, object key)
        {
            foreach (var lines in LineSets)
            {
                int n = 0;
                foreach (var row in lines.Rows)
                {
                    row[lines.KeyColumn] = key;
                    lines.Prepare(row, n++);
                    Insert(f, lines.Table, row);
                }
            }
        }

        internal void Insert(NpgsqlCommandFactory f, string table, Dictionary<string, object> row)
        {
            var cols = new TableColumns(Company, table);
            var unknown = row.Keys.Where(k => !k.StartsWith("\u0001") && !cols.Types.ContainsKey(k)).ToList();
            if (unknown.Count > 0)
            {
                throw new DiException(-5002, "Invalid field name(s) for " + table + ": " + string.Join(", ", unknown));
            }
            var names = row.Keys.Where(k => cols.Types.ContainsKey(k)).ToList();
            f.Execute("INSERT INTO " + Sql.Q(table) + " (" + string.Join(", ", names.Select(n => Sql.Q(cols.Exact(n)))) + ") VALUES ("
                + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")", names.Select(n => cols.ToDb(cols.Exact(n), row[n])).ToArray());
        }

        /// <summary>The next key of an integer key column.</summary>
        internal static int NextKey(NpgsqlCommandFactory f, string table, string column)
        {
            return Sql.Int(f.Scalar("SELECT COALESCE(MAX(" + Sql.Q(column) + "), 0) + 1 FROM " + Sql.Q(table)));
        }
    }

    /// <summary>Line rows of a business object (document lines, warehouse info, tree components ...).</summary>
    public abstract partial class DiRowLines : DiLines
    {
        private readonly UserFields userFields;

        internal DiRowLines()
        {
            userFields = new UserFields(() => CurrentRow(true), () => Table);
        }

        internal abstract string Table { get; }
        internal abstract string KeyColumn { get; }
        internal abstract string OrderColumn { get; }

        /// <summary>Fills the columns the DI sets by itself for the n-th row when written.</summary>
        internal virtual void Prepare(Dictionary<string, object> row, int n)
        {
        }

        public UserFields UserFields
        {
            get { return userFields; }
        }

        internal T G<T>(string column, T empty = default(T))
        {
            return RowValues.Get(CurrentRow(false), column, empty);
        }

        internal void S(string column, object value)
        {
            CurrentRow(true)[column] = RowValues.Store(value);
        }

        /// <summary>A collection kept with the current row (batch or serial numbers of a line).</summary>
        internal T Nested<T>(string name) where T : DiLines, new()
        {
            var row = CurrentRow(true);
            object v;
            if (!row.TryGetValue("\u0001" + name, out v))
            {
                v = new T();
                row["\u0001" + name] = v;
            }
            return (T)v;
        }
    }

    /// <summary>The user fields (U_ columns) of a business object or of its current line.</summary>
    public partial class UserFields
    {
        internal UserFields(Func<Dictionary<string, object>> row, Func<string> table)
        {
            Fields = new UserFieldsFields(row, table);
        }

        public UserFieldsFields Fields { get; }
    }

    public partial class UserFieldsFields
    {
        private readonly Func<Dictionary<string, object>> row;
        private readonly Func<string> table;

        internal UserFieldsFields(Func<Dictionary<string, object>> row, Func<string> table)
        {
            this.row = row;
            // The table given here is stored but never read, so neither names nor positions are
            // checked against the user fields defined for the table.
            this.table = table;
        }

        public int Count
        {
            // Counts only the U_ keys present in the row at this moment, so a user field that was
            // never loaded or set is left out; the DI API counts every user field defined for the
            // object's table.
            get { return row().Keys.Count(k => k.StartsWith("U_", StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>A user field by its name (U_...) or its position among the row's user fields.</summary>
        public UserField Item(object Index)
        {
            // The name is not checked against the table, so an unknown name gives a field that
            // reads as an empty string and, once set, adds that key to the row; the DI API rejects
            // a user field the table does not define.
            if (Index is string name)
            {
                return new UserField(row, name);
            }
            int i = Convert.ToInt32(Index);
            var names = row().Keys.Where(k => k.StartsWith("U_", StringComparison.OrdinalIgnoreCase)).ToList();
            if (i < 0 || i >= names.Count)
            {
                throw new COMException("User field index out of range: " + i, -2147024809);
            }
            return new UserField(row, names[i]);
        }
    }

    public partial class UserField
    {
        private readonly Func<Dictionary<string, object>> row;

        internal UserField(Func<Dictionary<string, object>> row, string name)
        {
            this.row = row;
            Name = name;
        }

        public string Name { get; }

        public dynamic Value
        {
            get
            {
                object v;
                return row().TryGetValue(Name, out v) && v != null && !(v is DBNull) ? v : string.Empty;
            }
            set
            {
                row()[Name] = RowValues.Store(value);
            }
        }
    }
}
