/*
 * Keeps the width, visibility and editability of matrix columns for each parent id in a static
 * dictionary that all instances share, while each instance holds its own snapshot of the columns
 * it read from a form. Constructing an instance resets that parent's entry to defaults and can
 * overlay rows from the database. UpdateColumns applies the entry to a matrix. RetrieveFromForm
 * captures the matrix's current layout, and Save writes that snapshot to the table and then copies
 * it back into the shared entry. Each COM object taken from the form or the company is released in
 * a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.ColumnConfiguration
{
    /// <summary>
    /// Instances differ only in their form snapshot, so two managers for the same parent id read
    /// and change one shared layout entry.
    /// </summary>
    internal class ColumnConfigurationManager
    {
        private const int DefaultColumnWidth = 50;

        // ParentId -> Id -> ColumnConfig
        private static Dictionary<string, Dictionary<string, ColumnConfiguration>> Columns;

        // Id -> ColumnConfig
        private Dictionary<string, ColumnConfiguration> FormColumns;

        static ColumnConfigurationManager()
        {
            Columns = new Dictionary<string, Dictionary<string, ColumnConfiguration>>(1);
        }

        /// <summary>
        /// Building a manager for a parent id replaces any layout that another instance loaded or
        /// saved for that parent.
        /// </summary>
        public ColumnConfigurationManager(string parentId, List<string> columnIds, bool readFromDatabase = true)
        {
            // The snapshot stays empty until RetrieveFromForm runs, so calling Save first deletes
            // the parent's rows and inserts none.
            FormColumns = new Dictionary<string, ColumnConfiguration>(1);
            // With readFromDatabase false, every column keeps the default of width 50, visible and
            // editable.
            InitializeColumns(parentId, columnIds, readFromDatabase);
        }

        private static void InitializeColumns(string parentId, List<string> columnIds, bool readFromDatabase = true)
        {
            if (Columns.ContainsKey(parentId))
            {
                Columns[parentId].Clear();
            }
            else
            {
                Columns.Add(parentId, new Dictionary<string, ColumnConfiguration>(1));
            }

            foreach (string id in columnIds)
            {
                // A column id that appears twice in columnIds makes Add throw.
                Columns[parentId].Add(id, new ColumnConfiguration(id, DefaultColumnWidth, true, true));
            }

            if (readFromDatabase)
            {
                RetrieveFromDatabase(parentId, columnIds);
            }
        }

        private static void RetrieveFromDatabase(string parentId, List<string> columnIds)
        {
            using (CTRecordset recordset = new BaseSystemQueries().GetColumnConfiguration(string.Empty, parentId, columnIds))
            {
                int count = recordset.RecordCount;
                // If there are no stored rows, the defaults set by InitializeColumns stay as they
                // are.
                if (count == 0)
                {
                    return;
                }

                // Each pass reads the current row and then advances the recordset, so the fields
                // always belong to row i.
                for (int i = 0; i < count; i++)
                {
                    string id = recordset.Fields.Item("Id").Value;
                    int width = recordset.Fields.Item("Width").Value;
                    // Only the exact value "Y" counts as true, so any other stored value reads as
                    // false.
                    bool isVisible = recordset.Fields.Item("IsVisible").Value == "Y";
                    bool isEditable = recordset.Fields.Item("IsEditable").Value == "Y";

                    // Rows whose id was not in columnIds are ignored.
                    if (Columns[parentId].ContainsKey(id))
                    {
                        // A stored width of 0 falls back to the default: 0 becomes 50, while 120
                        // stays 120.
                        Columns[parentId][id].Width = width == 0 ? DefaultColumnWidth : width;
                        Columns[parentId][id].IsVisible = isVisible;
                        Columns[parentId][id].IsEditable = isEditable;
                    }

                    recordset.MoveNext();
                }
            }
        }

        public void UpdateColumns(string parentId, Form form, string matrixId)
        {
            Items items = form.Items;
            Item item = items.Item(matrixId);

            Matrix matrix = item.Specific as Matrix;
            Columns matrixColumns = matrix.Columns;

            try
            {
                // For an unknown parent nothing is applied, but the COM objects are still
                // released.
                if (Columns.ContainsKey(parentId))
                {
                    foreach (string id in Columns[parentId].Keys)
                    {
                        // Every configured id must name a column of the matrix, because the lookup
                        // is by unique id.
                        Column column = matrixColumns.Item(id);
                        try
                        {
                            int width = Columns[parentId][id].Width;
                            column.Width = width == 0 ? DefaultColumnWidth : width;
                            column.Visible = Columns[parentId][id].IsVisible;
                            column.Editable = Columns[parentId][id].IsEditable;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(column);
                        }
                    }
                }
            }
            finally
            {
                // These are released in the reverse order of how they were obtained from the form.
                Memory.ReleaseComObject(matrixColumns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        public void RetrieveFromForm(string parentId, Form form, string matrixId)
        {
            // Clearing first means the snapshot holds only columns read in this call, so one
            // manager can take several readings in turn.
            FormColumns.Clear();

            Items items = form.Items;
            Item item = items.Item(matrixId);

            Matrix matrix = item.Specific as Matrix;
            Columns matrixColumns = matrix.Columns;

            try
            {
                if (Columns.ContainsKey(parentId))
                {
                    foreach (string id in Columns[parentId].Keys)
                    {
                        Column column = matrixColumns.Item(id);
                        try
                        {
                            // The width is stored as the form reports it, so a 0 saved here
                            // becomes 50 when it is read back from the database.
                            FormColumns.Add(id, new ColumnConfiguration(id, column.Width, column.Visible, column.Editable));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(column);
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(matrixColumns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        public void Save(string parentId)
        {
            // The prefix marks each string literal as Unicode, and its case depends on whether the
            // database is HANA.
            string nvarcharSymbol = ConnectionHolder.DbType == DatabaseType.HANA ? "n" : "N";

            // Deleting before inserting keeps the row keys from clashing with rows from an earlier
            // save.
            DeleteAll(parentId, nvarcharSymbol);

            foreach (KeyValuePair<string, ColumnConfiguration> column in FormColumns)
            {
                SaveColumn(parentId, column.Value, nvarcharSymbol);
            }

            // Refreshing lets a later UpdateColumns for this parent use the saved layout without
            // going back to the database.
            RefreshColumns(parentId);
        }

        public void RefreshColumns(string parentId)
        {
            if (Columns.ContainsKey(parentId))
            {
                // Ids that are in the snapshot but not in the shared entry are skipped, so the set
                // of columns never grows here.
                foreach (string id in FormColumns.Keys)
                {
                    if (Columns[parentId].ContainsKey(id))
                    {
                        Columns[parentId][id].Width = FormColumns[id].Width;
                        Columns[parentId][id].IsVisible = FormColumns[id].IsVisible;
                        Columns[parentId][id].IsEditable = FormColumns[id].IsEditable;
                    }
                }
            }
        }

        private void SaveColumn(string parentId, ColumnConfiguration column, string nvarcharSymbol)
        {
            SAPbobsCOM.Recordset recordset = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;

            try
            {
                string columnId = EscapeSqlValue(column.Id);
                string parentIdValue = EscapeSqlValue(parentId);
                // The row key joins parent and column ids with an underscore, so parent "F1" and
                // column "C2" give "F1_C2", and it is escaped after joining.
                string rowKey = EscapeSqlValue(parentId + "_" + column.Id);
                // The parent and column ids together fill the first and second values, the parent
                // id the third and the column id the fourth; the insert lists no column names, so it
                // depends on the table's column order.
                recordset.DoQuery($"INSERT INTO \"@DORBEFEN_OCLC\" VALUES ({nvarcharSymbol}'{rowKey}', {nvarcharSymbol}'{rowKey}', {nvarcharSymbol}'{parentIdValue}', {nvarcharSymbol}'{columnId}', {column.Width}, {nvarcharSymbol}'{(column.IsVisible ? "Y" : "N")}', {nvarcharSymbol}'{(column.IsEditable ? "Y" : "N")}')");
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }

        private void DeleteAll(string parentId, string nvarcharSymbol)
        {
            SAPbobsCOM.Recordset recordset = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;

            try
            {
                // This removes every stored row for the parent, including columns that are missing
                // from the current snapshot.
                recordset.DoQuery($@"DELETE FROM ""@DORBEFEN_OCLC"" WHERE ""U_ParentId"" = {nvarcharSymbol}'{EscapeSqlValue(parentId)}'");
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }

        private static string EscapeSqlValue(string value)
        {
            // Each single quote is doubled, so a'b becomes a''b. A null value stays null and shows
            // up as empty text inside an interpolated string.
            return value?.Replace("'", "''");
        }
    }
}
