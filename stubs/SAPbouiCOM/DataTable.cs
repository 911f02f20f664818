// Stand-in for the ERP client's UI API (SAPbouiCOM): a data table of a form (typed columns and rows,
// filled by a query, by code or from the client's data table XML).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    public partial class DataTable
    {
        internal readonly List<DataColumn> columns = new List<DataColumn>();
        internal readonly List<object[]> rows = new List<object[]>();

        internal DataTable(string uid)
        {
            UniqueID = uid;
            Columns = new DataColumns(this);
            Rows = new DataRows(this);
        }

        public string UniqueID { get; }
        public DataColumns Columns { get; }
        public DataRows Rows { get; }
        /// <summary>
        /// Here an empty query result leaves zero rows, so Rows.Count is 0. The client's data
        /// table, by contrast, still reports one empty row in Rows.Count after ExecuteQuery finds
        /// no records, with IsEmpty true; only row 0 of an empty table gets the same empty values
        /// here.
        /// </summary>
        public bool IsEmpty => rows.Count == 0;

        /// <summary>The last query run by ExecuteQuery.</summary>
        internal string Query { get; private set; }

        /// <summary>Runs the query (HANA's form, read as the DI stand-in reads it) and replaces the columns and rows with its result.</summary>
        public void ExecuteQuery(string Query)
        {
            var result = Db.Run(SAPbobsCOM.Dialect.Translate(Query));
            this.Query = Query;
            lock (ClientCalls.Lock)
            {
                columns.Clear();
                rows.Clear();
                foreach (var c in result.Columns)
                    columns.Add(new DataColumn(this, c.Name, c.Type, c.Size));
                foreach (var r in result.Rows)
                    rows.Add(columns.Select((c, i) => c.Coerce(r[i])).ToArray());
            }
        }

        /// <summary>A cell's value; the first row of a table without rows reads as the column's empty value (the screens read it so to tell an empty table).</summary>
        public dynamic GetValue(object Column, int rowIndex)
        {
            int c = ColumnIndex(Column);
            if (rowIndex == 0 && rows.Count == 0) return columns[c].Empty();
            CheckRow(rowIndex);
            return rows[rowIndex][c] ?? columns[c].Empty();
        }

        public void SetValue(object Column, int rowIndex, object Value)
        {
            int c = ColumnIndex(Column);
            CheckRow(rowIndex);
            rows[rowIndex][c] = columns[c].Coerce(Value);
        }

        public void Clear()
        {
            rows.Clear();
            columns.Clear();
        }

        /// <summary>Copies the columns and rows of another data table.</summary>
        public void CopyFrom(DataTable Source)
        {
            columns.Clear();
            rows.Clear();
            foreach (var c in Source.columns) columns.Add(new DataColumn(this, c.Name, c.Type, c.MaxLength));
            foreach (var r in Source.rows) rows.Add((object[])r.Clone());
        }

        public string GetAsXML() => SerializeAsXML(BoDataTableXmlSelect.dxs_All);

        /// <summary>The table in the client's data table XML: DataTable/Columns/Column and DataTable/Rows/Row/Cells/Cell(ColumnUid, Value).</summary>
        public string SerializeAsXML(BoDataTableXmlSelect XmlSelect)
        {
            var root = new XElement("DataTable", new XAttribute("Uid", UniqueID));
            if (XmlSelect != BoDataTableXmlSelect.dxs_DataOnly)
                root.Add(new XElement("Columns", columns.Select(c => new XElement("Column",
                    new XAttribute("Uid", c.Name), new XAttribute("Type", (int)c.Type), new XAttribute("MaxLength", c.MaxLength)))));
            if (XmlSelect != BoDataTableXmlSelect.dxs_MetaData)
                root.Add(new XElement("Rows", rows.Select(r => new XElement("Row", new XElement("Cells",
                    columns.Select((c, i) => new XElement("Cell", new XElement("ColumnUid", c.Name), new XElement("Value", c.ToXmlText(r[i])))))))));
            // An empty element is written as the client writes it (<Rows/>), which callers look for.
            return System.Text.RegularExpressions.Regex.Replace(root.ToString(SaveOptions.DisableFormatting), @"<(\w+) />", "<$1/>");
        }

        public void LoadFromXML(string XML) => LoadSerializedXML(BoDataTableXmlSelect.dxs_All, XML);

        /// <summary>Loads the client's data table XML: columns (when there) replace the columns, rows replace the rows (their cells in Cells or right in the row).</summary>
        public void LoadSerializedXML(BoDataTableXmlSelect XmlSelect, string XmlData)
        {
            var root = XElement.Parse(XmlData);
            var cols = root.Element("Columns");
            if (cols != null && XmlSelect != BoDataTableXmlSelect.dxs_DataOnly)
            {
                columns.Clear();
                rows.Clear();
                foreach (var c in cols.Elements("Column"))
                    columns.Add(new DataColumn(this, (string)c.Attribute("Uid"),
                        (BoFieldsType)c.Attribute("Type").OrDefault(1), c.Attribute("MaxLength").OrDefault(254) ?? 254));
            }
            var xrows = root.Element("Rows");
            if (xrows == null || XmlSelect == BoDataTableXmlSelect.dxs_MetaData) return;
            rows.Clear();
            foreach (var xr in xrows.Elements("Row"))
            {
                var row = columns.Select(c => c.Empty()).ToArray();
                // Cells as the client writes them (Row/Cells/Cell), or as the forecast screen writes them (Row/Cell).
                var cells = xr.Element("Cells")?.Elements("Cell") ?? xr.Elements("Cell");
                foreach (var cell in cells)
                {
                    var uid = (string)cell.Element("ColumnUid");
                    int i = columns.FindIndex(c => c.Name == uid);
                    if (i < 0) throw new ComException("DataTable - Invalid column in XML: " + uid);
                    row[i] = columns[i].Coerce((string)cell.Element("Value") ?? string.Empty);
                }
                rows.Add(row);
            }
        }

        internal int ColumnIndex(object column)
        {
            if (column is int i)
            {
                if (i < 0 || i >= columns.Count) throw new ComException("DataTable - Invalid column index: " + i + " (" + UniqueID + ")");
                return i;
            }
            var name = Convert.ToString(column);
            int idx = columns.FindIndex(c => c.Name == name);
            if (idx < 0) idx = columns.FindIndex(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            if (idx < 0) throw new ComException("DataTable - Invalid column: " + name + " (" + UniqueID + ")");
            return idx;
        }

        private void CheckRow(int row)
        {
            if (row < 0 || row >= rows.Count)
                throw new ComException("DataTable - Row out of range: " + row + " (" + UniqueID + ", " + rows.Count + " rows)");
        }
    }

    internal static class XAttributeExtensions
    {
        internal static int? OrDefault(this XAttribute a, int d) => a == null ? d : int.TryParse(a.Value, out var v) ? v : d;
    }

    public partial class DataColumns : IEnumerable
    {
        private readonly DataTable table;

        internal DataColumns(DataTable table)
        {
            this.table = table;
        }

        public int Count => table.columns.Count;

        public DataColumn Add(string UID, BoFieldsType ColFieldType, int MaxLength = 254)
        {
            lock (ClientCalls.Lock) return AddColumn(UID, ColFieldType, MaxLength);
        }

        private DataColumn AddColumn(string UID, BoFieldsType ColFieldType, int MaxLength)
        {
            if (table.columns.Any(c => c.Name == UID)) throw new ComException("DataTable - Column already exists: " + UID);
            var col = new DataColumn(table, UID, ColFieldType, MaxLength);
            table.columns.Add(col);
            for (int i = 0; i < table.rows.Count; i++)
                table.rows[i] = table.rows[i].Concat(new[] { col.Empty() }).ToArray();
            return col;
        }

        public DataColumn Item(object Index) => table.columns[table.ColumnIndex(Index)];

        public void Remove(object Index)
        {
            lock (ClientCalls.Lock) RemoveColumn(Index);
        }

        private void RemoveColumn(object Index)
        {
            int i = table.ColumnIndex(Index);
            table.columns.RemoveAt(i);
            for (int r = 0; r < table.rows.Count; r++)
                table.rows[r] = table.rows[r].Where((_, k) => k != i).ToArray();
        }

        public IEnumerator GetEnumerator() => table.columns.ToList().GetEnumerator();
    }

    public partial class DataColumn
    {
        private readonly DataTable table;

        internal DataColumn(DataTable table, string name, BoFieldsType type, int maxLength)
        {
            this.table = table;
            Name = name;
            Type = type;
            MaxLength = maxLength;
        }

        public string Name { get; }
        public BoFieldsType Type { get; }
        public int MaxLength { get; }
        public DataCells Cells => new DataCells(table, this);

        internal object Empty()
        {
            switch (Kind)
            {
                case 'i': return 0;
                case 'd': return 0.0;
                case 't': return Values.NoDate;
            }
            return string.Empty;
        }

        private char Kind
        {
            get
            {
                switch (Type)
                {
                    case BoFieldsType.ft_Integer:
                    case BoFieldsType.ft_ShortNumber: return 'i';
                    case BoFieldsType.ft_Float:
                    case BoFieldsType.ft_Quantity:
                    case BoFieldsType.ft_Price:
                    case BoFieldsType.ft_Rate:
                    case BoFieldsType.ft_Measure:
                    case BoFieldsType.ft_Sum:
                    case BoFieldsType.ft_Percent: return 'd';
                    case BoFieldsType.ft_Date: return 't';
                }
                return 's';
            }
        }

        /// <summary>A value in the column's type; text is read in the client's raw form.</summary>
        internal object Coerce(object v)
        {
            if (v == null || v is DBNull) return Empty();
            switch (Kind)
            {
                case 'i':
                    if (v is string si) return string.IsNullOrWhiteSpace(si) ? 0 : (int)Values.ParseDouble(si);
                    return Convert.ToInt32(v, CultureInfo.InvariantCulture);
                case 'd':
                    if (v is string sd) return Values.ParseDouble(sd);
                    return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case 't':
                    if (v is DateTime dt) return dt;
                    return Values.ParseDate(Convert.ToString(v, CultureInfo.InvariantCulture));
            }
            var s = v is string str ? str : Values.ToText(v);
            return s;
        }

        internal string ToXmlText(object v)
        {
            return Values.ToText(v);
        }
    }

    public partial class DataCells
    {
        private readonly DataTable table;
        private readonly DataColumn column;

        internal DataCells(DataTable table, DataColumn column)
        {
            this.table = table;
            this.column = column;
        }

        public int Count => table.rows.Count;

        public DataCell Item(int Index) => new DataCell(table, column.Name, Index);
    }

    public partial class DataCell
    {
        private readonly DataTable table;
        private readonly string column;
        private readonly int row;

        internal DataCell(DataTable table, string column, int row)
        {
            this.table = table;
            this.column = column;
            this.row = row;
        }

        public dynamic Value
        {
            get => table.GetValue(column, row);
            set => table.SetValue(column, row, value);
        }
    }

    public partial interface IDataRows
    {
        int Count { get; }
        int Add(int Count = 1);
        void Remove(int Index);
        void Clear();
    }

    /// <summary>Rows of a data table or grid, as counted.</summary>
    public partial interface Rows
    {
        int Count { get; }
    }

    public partial class DataRows : IDataRows, Rows
    {
        private readonly DataTable table;

        internal DataRows(DataTable table)
        {
            this.table = table;
        }

        public int Count => table.rows.Count;

        /// <summary>Adds empty rows at the end; returns the index of the first one.</summary>
        public int Add(int Count = 1)
        {
            int first = table.rows.Count;
            for (int i = 0; i < Count; i++)
                table.rows.Add(table.columns.Select(c => c.Empty()).ToArray());
            return first;
        }

        public void Remove(int Index)
        {
            if (Index < 0 || Index >= table.rows.Count)
                throw new ComException("DataTable - Row out of range: " + Index);
            table.rows.RemoveAt(Index);
        }

        public void Clear() => table.rows.Clear();
    }
}
