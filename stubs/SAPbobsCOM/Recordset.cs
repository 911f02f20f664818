// Stand-in for the ERP's DI API (SAPbobsCOM): Recordset runs the SQL as written on the company's
// PostgreSQL database and exposes the rows and fields as the DI API does (NULLs read as the empty
// value of the column's type).

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using Npgsql;

namespace SAPbobsCOM
{
    public partial class Recordset
    {
        private readonly Company company;
        private readonly List<object[]> rows = new List<object[]>();
        private string[] names = new string[0];
        private Type[] types = new Type[0];
        private int position;

        internal Recordset(Company company)
        {
            this.company = company;
            Fields = new Fields(this);
        }

        public Fields Fields { get; }

        public int RecordCount
        {
            get { return rows.Count; }
        }

        public bool EoF
        {
            get { return position >= rows.Count; }
        }

        public void DoQuery(string QueryStr)
        {
            // The query is rewritten by Dialect.Translate and run on PostgreSQL, whereas the DI
            // API passes it unchanged to the company database on SQL Server or SAP HANA.
            Execute(Dialect.Translate(QueryStr), new object[0]);
        }

        private void Execute(string QueryStr, object[] values)
        {
            rows.Clear();
            names = new string[0];
            types = new Type[0];
            position = 0;
            try
            {
                company.Step(f =>
                {
                    using (var cmd = f.Create(QueryStr, values))
                    using (var reader = cmd.ExecuteReader())
                    {
                        // With several statements, the last one that returns rows gives the result.
                        do
                        {
                            if (reader.FieldCount == 0)
                            {
                                continue;
                            }
                            rows.Clear();
                            names = new string[reader.FieldCount];
                            types = new Type[reader.FieldCount];
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                names[i] = reader.GetName(i);
                                types[i] = reader.GetFieldType(i);
                            }
                            while (reader.Read())
                            {
                                var row = new object[reader.FieldCount];
                                for (int i = 0; i < row.Length; i++)
                                {
                                    row[i] = Convert(reader.IsDBNull(i) ? null : reader.GetValue(i), types[i]);
                                }
                                rows.Add(row);
                            }
                        }
                        while (reader.NextResult());
                    }
                    return 0;
                });
                company.ClearError();
            }
            catch (PostgresException e)
            {
                company.SetError(-1, e.MessageText);
                throw new COMException(e.MessageText + " [" + e.SqlState + "]", -2147467259);
            }
        }

        /// <summary>The DI API's values: whole numbers as int (long when they do not fit), decimals as
        /// double, NULL as the type's empty value.</summary>
        private static object Convert(object value, Type type)
        {
            if (type == typeof(string) || type == typeof(char))
            {
                return value == null ? string.Empty : value.ToString();
            }
            if (type == typeof(short) || type == typeof(int) || type == typeof(long) || type == typeof(byte))
            {
                if (value == null)
                {
                    return 0;
                }
                long l = System.Convert.ToInt64(value);
                return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
            }
            if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
            {
                return value == null ? 0d : System.Convert.ToDouble(value);
            }
            if (type == typeof(DateTime))
            {
                return value == null ? new DateTime(1899, 12, 30) : value;
            }
            if (type == typeof(TimeSpan))
            {
                return value == null ? 0 : (object)(int)(((TimeSpan)value).Hours * 100 + ((TimeSpan)value).Minutes);
            }
            if (type == typeof(bool))
            {
                return value == null ? 0 : ((bool)value ? 1 : 0);
            }
            return value ?? string.Empty;
        }

        public void MoveFirst()
        {
            position = 0;
        }

        public void MoveNext()
        {
            if (position < rows.Count)
            {
                position++;
            }
        }

        internal int FieldCount
        {
            get { return names.Length; }
        }

        internal string NameAt(int index)
        {
            return names[index];
        }

        internal Type TypeAt(int index)
        {
            return types[index];
        }

        internal object ValueAt(int index)
        {
            if (position >= rows.Count)
            {
                // Past the last row the DI API still answers with the empty value of the column.
                return Convert(null, types[index]);
            }
            return rows[position][index];
        }

        internal int IndexOf(string name)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == name)
                {
                    return i;
                }
            }
            for (int i = 0; i < names.Length; i++)
            {
                if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>The rows as XML: Recordset (namespace of the DI API) / Rows / Row / Fields / Field
        /// with the column's Alias first and its Value last.</summary>
        public string GetFixedXML(RecordsetXMLModeEnum mode)
        {
            // The mode argument is ignored, so every call gives only the rows' aliases and values;
            // in the DI API the mode decides whether column information is included as well.
            XNamespace ns = "http://www.sap.com/SBO/SDK/DI";
            var rowsElement = new XElement(ns + "Rows");
            foreach (var row in rows)
            {
                var fields = new XElement(ns + "Fields");
                for (int i = 0; i < names.Length; i++)
                {
                    fields.Add(new XElement(ns + "Field", new XElement(ns + "Alias", names[i]), new XElement(ns + "Value", Text(row[i]))));
                }
                rowsElement.Add(new XElement(ns + "Row", fields));
            }
            return new XElement(ns + "Recordset", rowsElement).ToString(SaveOptions.DisableFormatting);
        }

        internal static string Text(object value)
        {
            if (value is DateTime d)
            {
                return d.ToString("yyyyMMdd");
            }
            if (value is double x)
            {
                return x.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return value == null ? string.Empty : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public partial class Fields : IEnumerable
    {
        private readonly Recordset recordset;

        internal Fields(Recordset recordset)
        {
            this.recordset = recordset;
        }

        public int Count
        {
            get { return recordset.FieldCount; }
        }

        /// <summary>A field by position or by name (names match regardless of case when no exact
        /// match exists: unquoted aliases fold to lower case here, to upper case on HANA).</summary>
        public Field Item(object Index)
        {
            int i;
            if (Index is string name)
            {
                i = recordset.IndexOf(name);
                if (i < 0)
                {
                    throw new COMException("Field not found: " + name, -2147024809);
                }
            }
            else
            {
                i = System.Convert.ToInt32(Index);
                if (i < 0 || i >= recordset.FieldCount)
                {
                    throw new COMException("Field index out of range: " + i, -2147024809);
                }
            }
            return new Field(recordset, i);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < recordset.FieldCount; i++)
            {
                yield return new Field(recordset, i);
            }
        }
    }

    public partial class Field
    {
        private readonly Recordset recordset;
        private readonly int index;

        internal Field(Recordset recordset, int index)
        {
            this.recordset = recordset;
            this.index = index;
        }

        public string Name
        {
            get { return recordset.NameAt(index); }
        }

        public string Description
        {
            get { return recordset.NameAt(index); }
        }

        public dynamic Value
        {
            get { return recordset.ValueAt(index); }
        }

        public BoFieldTypes Type
        {
            get
            {
                Type t = recordset.TypeAt(index);
                if (t == typeof(DateTime)) return BoFieldTypes.db_Date;
                if (t == typeof(int) || t == typeof(short) || t == typeof(long)) return BoFieldTypes.db_Numeric;
                if (t == typeof(decimal) || t == typeof(double) || t == typeof(float)) return BoFieldTypes.db_Float;
                return BoFieldTypes.db_Alpha;
            }
        }
    }
}

// Stand-in for the ERP's DI API (SAPbobsCOM): a record set holding rows read elsewhere (the
// framework's record set hands its rows over as the DI record set they came from).
namespace SAPbobsCOM
{
    public partial class Recordset
    {
        /// <summary>A record set of the given columns and rows (values as the DI API gives them).</summary>
        internal static Recordset FromRows(string[] columnNames, Type[] columnTypes, IEnumerable<object[]> values)
        {
            var recordset = new Recordset(null) { names = columnNames, types = columnTypes };
            foreach (object[] row in values)
            {
                var converted = new object[row.Length];
                for (int i = 0; i < row.Length; i++)
                {
                    converted[i] = Convert(row[i] is DBNull ? null : row[i], columnTypes[i]);
                }
                recordset.rows.Add(converted);
            }
            return recordset;
        }
    }
}
