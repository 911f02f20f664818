// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Copies between a form's data tables and its DB data sources, and reads and writes the cells of
// data table XML (DataTable/Rows/Row/Cells/Cell with ColumnUid and Value).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class DataTableDbDataSourceTools
    {
        public delegate void DataTableXmlFiller(ref XDocument document);

        /// <summary>
        /// Writes the rows of the table into the data source. The columns named are the keys: a row updates the
        /// first record whose keys match that no earlier row updated (rows sharing their keys, as the resource lines
        /// of one operation, update their records in turn), any other row is added as a new record, and records that
        /// no row matches stay (a grid may show only a part of them). Every column of the table that the data source
        /// holds is written; each extra column is numbered 1, 2, ... by row.
        /// </summary>
        public static void CopyDataTableToDBDataSource(DataTable dataTable, DBDataSource dbDataSource, List<string> columnNames, List<string> numberedColumns = null)
        {
            var fields = new List<string>();
            for (int i = 0; i < dbDataSource.Fields.Count; i++)
            {
                fields.Add(dbDataSource.Fields.Item(i).Name);
            }
            List<string> columns = dataTable.Columns.Cast<DataColumn>().Select(c => c.Name)
                .Where(c => fields.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
            var updated = new HashSet<int>();
            for (int row = 0; row < dataTable.Rows.Count; row++)
            {
                int record = 0;
                while (record < dbDataSource.Size && (updated.Contains(record) || !columnNames.All(k => dbDataSource.GetValue(k, record).Trim() == Text(dataTable, k, row))))
                {
                    record++;
                }
                if (record == dbDataSource.Size)
                {
                    dbDataSource.InsertRecord(record);
                }
                updated.Add(record);
                foreach (string column in columns)
                {
                    dbDataSource.SetValue(column, record, Text(dataTable, column, row));
                }
                foreach (string column in numberedColumns ?? new List<string>())
                {
                    dbDataSource.SetValue(column, record, (row + 1).ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        // A date is written in the client's form yyyyMMdd, an empty one (30.12.1899) as no date.
        private static string Text(DataTable dataTable, string column, int row)
        {
            object value = dataTable.GetValue(column, row);
            if (value is DateTime date)
                return date <= new DateTime(1899, 12, 30) ? string.Empty : date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
        }

        /// <summary>Fills the table with the records of the data source whose fields hold the values given (every column the table has); gives the table's XML as loaded.</summary>
        public static XDocument CopyDbDataSourceToDataTable(this DataTable dataTable, DBDataSource dbDataSource, Dictionary<string, string> conditions, DataTableXmlFiller fill = null)
        {
            XDocument document = XDocument.Parse(dataTable.SerializeAsXML(BoDataTableXmlSelect.dxs_All));
            XElement rows = document.Root.Element("Rows");
            if (rows == null)
            {
                rows = new XElement("Rows");
                document.Root.Add(rows);
            }
            rows.RemoveNodes();
            List<string> columns = document.Root.Element("Columns")?.Elements("Column").Select(c => (string)c.Attribute("Uid")).ToList() ?? new List<string>();
            for (int record = 0; record < dbDataSource.Size; record++)
            {
                if (conditions != null && conditions.Any(c => dbDataSource.GetValue(c.Key, record).Trim() != c.Value)) continue;
                XElement cells = new XElement("Cells");
                foreach (string column in columns)
                {
                    string value;
                    try
                    {
                        value = dbDataSource.GetValue(column, record).Trim();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", column), new XElement("Value", value)));
                }
                rows.Add(new XElement("Row", cells));
            }
            fill?.Invoke(ref document);
            dataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_All, document.ToString());
            return document;
        }

        /// <summary>What a target cell holds for a source cell's value (FillDynamicValuesForDataTable).</summary>
        public delegate string ReturnValueDelegate(string value);

        /// <summary>Sets the target column of each row to what the function gives for the source column.</summary>
        public static void FillDynamicValuesForDataTable(this DataTable dataTable, string sourceColumn, string targetColumn, ReturnValueDelegate value)
        {
            for (int row = 0; row < dataTable.Rows.Count; row++)
            {
                string source = Convert.ToString(dataTable.GetValue(sourceColumn, row), CultureInfo.InvariantCulture);
                dataTable.SetValue(targetColumn, row, value(source));
            }
        }

        private static XElement Cell(XElement row, string column)
        {
            return row.Descendants("Cell").FirstOrDefault(c => (string)c.Element("ColumnUid") == column);
        }

        /// <summary>The cell's value in a data table XML row (null where the row has no such cell).</summary>
        public static string GetCellValue(XElement row, string column)
        {
            return (string)Cell(row, column)?.Element("Value");
        }

        public static int GetIntValue(XElement row, string column)
        {
            string value = GetCellValue(row, column);
            return string.IsNullOrWhiteSpace(value) ? 0 : (int)double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>A date cell (yyyyMMdd as the data table XML writes dates); empty is null.</summary>
        public static DateTime? GetCellDateTimeValue(XElement row, string column)
        {
            string value = GetCellValue(row, column);
            if (string.IsNullOrWhiteSpace(value)) return null;
            string[] formats = { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd HH:mm:ss" };
            if (DateTime.TryParseExact(value.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)) return date;
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Sets the cell's value in a data table XML row, adding the cell where the row lacks it.</summary>
        public static void SetCellValue(XElement row, string column, string value)
        {
            XElement cell = Cell(row, column);
            if (cell == null)
            {
                XElement cells = row.Element("Cells") ?? row;
                cell = new XElement("Cell", new XElement("ColumnUid", column), new XElement("Value"));
                cells.Add(cell);
            }
            cell.SetElementValue("Value", value ?? string.Empty);
        }

        /// <summary>The distinct non-empty values of a column in data table XML.</summary>
        public static List<string> GetDistinctValues(ref XDocument document, string column)
        {
            return document.Descendants("Row").Select(r => GetCellValue(r, column)).Where(v => !string.IsNullOrEmpty(v)).Distinct().ToList();
        }

        /// <summary>Sets the target column of each row to the dictionary's entry for its source column value.</summary>
        public static void UpdateDocument(ref XDocument document, string sourceColumn, string targetColumn, Dictionary<string, string> values)
        {
            foreach (XElement row in document.Descendants("Row"))
            {
                string key = GetCellValue(row, sourceColumn);
                if (key != null && values.TryGetValue(key, out string value)) SetCellValue(row, targetColumn, value);
            }
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools
{
    public static partial class DataTableDbDataSourceTools
    {
        /// <summary>As the list form, with at most one numbered column (none when the name is empty).</summary>
        public static void CopyDataTableToDBDataSource(this DataTable dataTable, DBDataSource dbDataSource, List<string> columnNames, string numberedColumn)
        {
            CopyDataTableToDBDataSource(dataTable, dbDataSource, columnNames, string.IsNullOrEmpty(numberedColumn) ? null : new List<string> { numberedColumn });
        }
    }
}
