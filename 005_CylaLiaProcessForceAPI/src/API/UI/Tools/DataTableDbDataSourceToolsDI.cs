using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    /// <summary>
    /// Copies the lines of a UDO child table to a form's data table and back: one row a line, in the
    /// lines' order, each column from (and to) the line's field of the same name.
    /// </summary>
    public static class DataTableDbDataSourceToolsDI
    {
        public static void CopyToDataTable<T>(this DataTable dataTable, IEnumerable<T> lines)
        {
            List<string> columns = Columns(dataTable);
            dataTable.Rows.Clear();
            int row = 0;
            foreach (ChildBeans line in lines.Cast<ChildBeans>())
            {
                dataTable.Rows.Add();
                foreach (string column in columns.Where(c => line.FieldDictionary.ContainsKey(c)))
                {
                    object value = FieldValueConverter.ToDatabase(line.FieldDictionary[column].Value);
                    if (value != null)
                    {
                        dataTable.SetValue(column, row, value);
                    }
                }
                row++;
            }
        }

        /// <summary>Row i of the data table (as CopyToDataTable wrote it) goes back to line i.</summary>
        public static void CopyDataTableToUDOChilds<T>(DataTable dataTable, IEnumerable<T> lines)
        {
            List<string> columns = Columns(dataTable);
            List<ChildBeans> rows = lines.Cast<ChildBeans>().ToList();
            for (int row = 0; row < dataTable.Rows.Count && row < rows.Count; row++)
            {
                foreach (string column in columns.Where(c => c != "LineId" && rows[row].FieldDictionary.ContainsKey(c)))
                {
                    FieldInformation field = rows[row].FieldDictionary[column];
                    object cell = dataTable.GetValue(column, row);
                    // The client's data table shows an empty date as 30.12.1899 and an empty text as "".
                    if ((cell is System.DateTime && ((System.DateTime)cell).Year < 1900) || (cell is string && ((string)cell).Length == 0))
                    {
                        cell = null;
                    }
                    object value = FieldValueConverter.ToFieldType(cell, field.FieldType);
                    object old = field.Value;
                    if (!Equals(value, old) && !(value == null && Equals(old, string.Empty)))
                    {
                        field.Value = value;
                    }
                }
            }
        }

        private static List<string> Columns(DataTable dataTable)
        {
            var columns = new List<string>();
            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                columns.Add(dataTable.Columns.Item(i).Name);
            }
            return columns;
        }
    }
}
