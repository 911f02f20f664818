// Replacement of the maker's framework (CylaLia.Core), written from its callers: the framework's
// record set. It runs the SQL over the direct connection (values as parameters) and keeps the rows
// for reading the way the DI record set is read (Fields.Item(..).Value, MoveNext, EoF).

using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace CylaLia.Core.DI.Database
{
    public partial class CTRecordset : IDisposable
    {
        private DataTable table = new DataTable();
        private int position;

        public CTRecordset(string token = "")
        {
            Token = token;
            Fields = new CTFields(this);
        }

        public string Token { get; private set; }

        public CTFields Fields { get; private set; }

        public int RecordCount
        {
            get { return table.Rows.Count; }
        }

        public bool EoF
        {
            get { return position >= table.Rows.Count; }
        }

        public bool BoF
        {
            get { return position <= 0; }
        }

        public void DoQuery(string query)
        {
            DoQuery(query, new object[0]);
        }

        /// <summary>Runs the SQL; each value is passed as the parameter @p0, @p1, ... in order.</summary>
        public void DoQuery(string query, params object[] values)
        {
            var names = new List<string>();
            for (int i = 0; i < (values == null ? 0 : values.Length); i++)
                names.Add("p" + i);
            Execute(query, names.ToArray(), values ?? new object[0]);
        }

        internal void Execute(string query, string[] names, object[] values)
        {
            using (NpgsqlConnection connection = DirectConnection.Open())
            using (var command = new NpgsqlCommand(global::SAPbobsCOM.Dialect.Translate(query), connection))
            {
                for (int i = 0; i < names.Length; i++)
                {
                    // Text goes in untyped, so that the database reads it as the column it meets
                    // (a document number passed as text compared with an integer column).
                    if (values[i] is string text)
                        command.Parameters.Add(new NpgsqlParameter(names[i], NpgsqlTypes.NpgsqlDbType.Unknown) { Value = text });
                    else
                        command.Parameters.AddWithValue(names[i], values[i] ?? DBNull.Value);
                }
                var result = new DataTable();
                try
                {
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount > 0)
                            result.Load(reader);
                    }
                }
                catch (PostgresException e)
                {
                    throw new Exceptions.SQLQueryException(e.Message, e);
                }
                table = result;
                position = 0;
            }
        }

        public void MoveFirst()
        {
            position = 0;
        }

        public void MoveNext()
        {
            if (position < table.Rows.Count)
                position++;
        }

        public void MoveLast()
        {
            position = Math.Max(0, table.Rows.Count - 1);
        }

        internal object ValueAt(object index)
        {
            if (EoF)
                return null;
            DataColumn column = index is string name ? table.Columns[name] : table.Columns[Convert.ToInt32(index)];
            if (column == null)
                throw new ArgumentException("No column " + index + " in the record set.");
            object value = table.Rows[position][column];
            // Numbers as the DI record set gives them: whole numbers as int when they fit, decimals as double.
            if (value is long l && l >= int.MinValue && l <= int.MaxValue)
                return (int)l;
            if (value is decimal d)
                return (double)d;
            return value == DBNull.Value ? EmptyValue(column.DataType) : value;
        }

        /// <summary>What the DI record set answers for a database NULL: the empty value of the column's type.</summary>
        private static object EmptyValue(Type type)
        {
            if (type == typeof(string) || type == typeof(char)) return string.Empty;
            if (type == typeof(short) || type == typeof(int) || type == typeof(long) || type == typeof(byte)) return 0;
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float)) return 0d;
            if (type == typeof(DateTime)) return new DateTime(1899, 12, 30);
            return null;
        }

        internal int ColumnCount
        {
            get { return table.Columns.Count; }
        }

        internal string ColumnName(int index)
        {
            return table.Columns[index].ColumnName;
        }

        public void ReleaseComObject()
        {
            Dispose();
        }

        public void Dispose()
        {
            table = new DataTable();
            position = 0;
        }
    }

    public partial class CTFields
    {
        private readonly CTRecordset recordset;

        internal CTFields(CTRecordset recordset)
        {
            this.recordset = recordset;
        }

        public int Count
        {
            get { return recordset.ColumnCount; }
        }

        public CTField Item(object index)
        {
            return new CTField(recordset, index);
        }
    }

    /// <summary>A field of a recordset, as callers hold it to read each row's value.</summary>
    public interface ICTField
    {
        dynamic Value { get; }
    }

    public partial class CTField : ICTField
    {
        private readonly CTRecordset recordset;
        private readonly object index;

        internal CTField(CTRecordset recordset, object index)
        {
            this.recordset = recordset;
            this.index = index;
        }

        public string Name
        {
            get { return index is string s ? s : recordset.ColumnName(Convert.ToInt32(index)); }
        }

        public dynamic Value
        {
            get { return recordset.ValueAt(index); }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Events/SAP/JournalEntries/JournalEntriesDataEventHandler.cs): releasing a record set once
// its rows are read.
namespace CylaLia.Core.DI.Database
{
    public partial class CTRecordset
    {
        /// <summary>Frees the rows the record set holds (as Dispose).</summary>
        public void CleanMemory()
        {
            Dispose();
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/Reports/BillOfMaterials/BillOfMaterialReportForm.cs): the rows of the record set
// as the DI record set's XML gives them, one "row" element per row with one element per field in the
// order of the fields (an empty element for a NULL), which the callers read by position.
namespace CylaLia.Core.DI.Database
{
    public partial class CTRecordset
    {
        public string GetAsXML()
        {
            var rows = new XElement("Recordset");
            foreach (DataRow row in table.Rows)
            {
                var element = new XElement("row");
                foreach (DataColumn column in table.Columns)
                    element.Add(new XElement(XmlConvert.EncodeLocalName(column.ColumnName), XmlText(row[column])));
                rows.Add(element);
            }
            var document = new XElement("BOM", new XElement("BO", new XElement("AdmInfo", new XElement("Object", "oRecordset")), rows));
            return document.ToString(SaveOptions.DisableFormatting);
        }

        private static string XmlText(object value)
        {
            if (value == null || value == DBNull.Value) return string.Empty;
            if (value is DateTime date) return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
