/*
 * Keeps the width and visibility of each column of the DataMtx matrix on DORBEFEN_CstdBlMts forms.
 * A static cache shared by every instance is built once from defaults and then overridden by rows
 * from the @DORBEFEN_OCBCS table. Each instance holds its own snapshot, filled by
 * RetrieveFromForm. Save then rewrites the table from that snapshot and copies it into the shared
 * cache, while UpdateColumns pushes the cache back onto a form. RetrieveFromForm must run before
 * Save, SetAllColumnsAsVisible or RefreshColumns; otherwise the snapshot is empty and Save deletes
 * all stored rows without writing any.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings
{
    internal class ColumnSettingsManager
    {
        /// <summary>
        /// Process-wide layout shared by every instance, filled once by the static constructor and
        /// changed later only through SetAllColumnsAsVisible and RefreshColumns.
        /// </summary>
        private static Dictionary<string, ColumnSettings> Columns;
        /// <summary>
        /// Per-instance copy of the layout as read from a form; it stays empty until
        /// RetrieveFromForm fills it.
        /// </summary>
        private Dictionary<string, ColumnSettings> FormColumns;

        /// <summary>
        /// Runs once, before the class is first used, so the database query in InitializeColumns
        /// runs then; an exception here leaves the type unusable for the rest of the process.
        /// </summary>
        static ColumnSettingsManager()
        {
            Columns = new Dictionary<string, ColumnSettings>(36);
            InitializeColumns();
        }

        public ColumnSettingsManager()
        {
            FormColumns = new Dictionary<string, ColumnSettings>(36);
        }

        private static List<string> GetColumnIds()
        {
            // Ids must be unique, since InitializeColumns adds them with Dictionary.Add, which
            // throws on a duplicate; RetrieveFromForm also reads matrix columns in this order.
            return new List<string>(36)
            {
                "RowNo",
                "Collapsed",
                "Hidden",
                "Guid",
                "ParGuid",

                "Type",
                "ItemCode",
                "ItemName",
                "RevCode",
                "WhsCode",
                "Quantity",

                "AtlMat",
                "AtlRes",
                "AtlFix",
                "AtlVar",
                "AtlTotal",

                "LlMat",
                "LlRes",
                "LlFix",
                "LlVar",
                "LlTotal",

                "CaMat",
                "CaRes",
                "CaFix",
                "CaVar",
                "CaTotal",

                "TcMat",
                "TcRes",
                "TcFix",
                "TcVar",
                "TcTotal",

                "TotalValue"
            };
        }

        private static void InitializeColumns()
        {
            foreach (string columnId in GetColumnIds())
            {
                // Every column starts at width 40 and visible before the overrides below.
                Columns.Add(columnId, new ColumnSettings(columnId, 40, true));
            }

            Columns["RowNo"].Width = 20;
            Columns["Type"].Width = 60;
            Columns["ItemCode"].Width = 50;
            Columns["ItemName"].Width = 70;
            Columns["Quantity"].Width = 80;

            // These bookkeeping columns start hidden, but a stored row can still change that.
            Columns["Collapsed"].IsVisible = false;
            Columns["Hidden"].IsVisible = false;
            Columns["Guid"].IsVisible = false;
            Columns["ParGuid"].IsVisible = false;

            // Runs after the defaults so that stored rows take precedence; ids with no stored row
            // keep their defaults.
            RetrieveFromDatabase();
        }

        private static void RetrieveFromDatabase()
        {
            QueryManager queryManager = new QueryManager();
            queryManager.CommandText = GetSqlQuery();

            using (CTRecordset recordset = queryManager.Execute())
            {
                int recordCount = recordset.RecordCount;

                // An empty table leaves every default unchanged.
                if (recordCount == 0)
                {
                    return;
                }

                for (int i = 0; i < recordCount; i++)
                {
                    string gridColumnId = recordset.Fields.Item("Id").Value;
                    int width = recordset.Fields.Item("Width").Value;
                    // Only the exact value "Y" counts as visible; any other value hides the
                    // column.
                    bool isVisible = recordset.Fields.Item("IsVisible").Value == "Y";

                    // Stored ids that are not in the cache are skipped rather than added.
                    if (Columns.ContainsKey(gridColumnId))
                    {
                        // A stored width of 0 falls back to 40.
                        Columns[gridColumnId].Width = width == 0 ? 40 : width;
                        Columns[gridColumnId].IsVisible = isVisible;
                    }

                    // Advances the cursor; without it the first row would be read recordCount
                    // times.
                    recordset.MoveNext();
                }
            }
        }

        private static string GetSqlQuery()
        {
            return string.Format("SELECT \"U_ColumnId\" AS \"Id\", \"U_ColumnWidth\" AS \"Width\", \"U_IsColumnVisible\" AS \"IsVisible\" FROM \"@DORBEFEN_OCBCS\" WHERE \"U_ColumnId\" IN ( {0} )",
                GetColumnIdSqlParameter());
        }

        private static string GetColumnIdSqlParameter()
        {
            string columnIdParameter = string.Empty;

            // Builds the IN list with each id as a Unicode literal, using a lowercase prefix on
            // HANA and an uppercase one otherwise.
            string format = Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.DatabaseType_HANADB ?
                "n'{0}', " :
                "N'{0}', ";

            foreach (string columnId in Columns.Keys)
            {
                columnIdParameter += string.Format(format, columnId);
            }

            // Drops the final comma, so "N'RowNo', N'Type', " becomes "N'RowNo', N'Type' " and the
            // trailing space is harmless inside the parentheses; the cache always holds the fixed
            // ids here, so the comma is present.
            return columnIdParameter.Remove(columnIdParameter.LastIndexOf(","), 1);
        }

        /// <summary>
        /// Pushes the cached layout onto the DataMtx matrix of a DORBEFEN_CstdBlMts form. Every cached
        /// column id must exist in the matrix.
        /// </summary>
        public void UpdateColumns(SAPbouiCOM.Form form)
        {
            try
            {
                // Rejects any other form type by throwing InvalidFormException before any COM
                // object is acquired.
                if (form.TypeEx != "DORBEFEN_CstdBlMts")
                {
                    throw new InvalidFormException();
                }

                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("DataMtx");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Columns columns = matrix.Columns;

                try
                {
                    foreach (string columnId in Columns.Keys)
                    {
                        // Walks the cache rather than GetColumnIds, so the cached ids decide which
                        // matrix columns are touched.
                        SAPbouiCOM.Column column = columns.Item(columnId);

                        try
                        {
                            int width = Columns[columnId].Width;

                            // Applies the same 0-to-40 fallback as the database load.
                            column.Width = width == 0 ? 40 : width;
                            column.Visible = Columns[columnId].IsVisible;
                        }
                        finally
                        {
                            // Releases each column inside the loop so that a failure partway
                            // through does not leak it.
                            Memory.ReleaseComObject(column);
                        }
                    }
                }
                finally
                {
                    // COM wrappers are released in the reverse order they were acquired.
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }            
        }

        public void RetrieveFromForm(SAPbouiCOM.Form form)
        {
            try
            {
                if (form.TypeEx != "DORBEFEN_CstdBlMts")
                {
                    throw new InvalidFormException();
                }

                // Cleared first so that a repeat call, or the early return on an empty matrix,
                // leaves no stale entries.
                FormColumns.Clear();

                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("DataMtx");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Columns columns = matrix.Columns;

                try
                {
                    // A matrix with no columns leaves the snapshot empty, and a following Save
                    // would then only delete rows.
                    if (columns.Count == 0)
                    {
                        return;
                    }

                    // Uses the fixed id list, so each of those ids must exist as a matrix column.
                    foreach (string columnId in GetColumnIds())
                    {
                        SAPbouiCOM.Column column = columns.Item(columnId);

                        try
                        {
                            FormColumns.Add(columnId, new ColumnSettings(columnId, column.Width, column.Visible));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(column);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetAllColumnsAsVisible()
        {
            try
            {
                // These bookkeeping columns keep their current cached width and visibility.
                List<string> unimportantColumns = new List<string>(4)
                {
                    "Collapsed",
                    "Hidden",
                    "Guid",
                    "ParGuid"
                };

                // Changes only the shared cache, using widths from the last snapshot;
                // UpdateColumns must be called to show the result on a form, and nothing is
                // written to the table.
                foreach (string columnId in FormColumns.Keys)
                {
                    if (!unimportantColumns.Contains(columnId) && Columns.ContainsKey(columnId))
                    {
                        Columns[columnId].Width = FormColumns[columnId].Width;
                        Columns[columnId].IsVisible = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Save()
        {
            try
            {
                // Clears the table first, so afterwards it holds exactly the current snapshot.
                DeleteAll();

                string nvarcharSymbol = Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.DatabaseType_HANADB ?
                    "n" :
                    "N";

                // One INSERT per captured column, each on its own recordset.
                foreach (string columnId in FormColumns.Keys)
                {
                    SaveColumn(columnId, FormColumns[columnId].Width, FormColumns[columnId].IsVisible, nvarcharSymbol);
                }

                // Copies the saved values into the shared cache so that later UpdateColumns calls
                // in this process match what was written.
                RefreshColumns();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void RefreshColumns()
        {
            try
            {
                foreach (string columnId in FormColumns.Keys)
                {
                    // Snapshot ids outside the cache are ignored; ids read through GetColumnIds
                    // always match the cache keys.
                    if (Columns.ContainsKey(columnId))
                    {
                        Columns[columnId].Width = FormColumns[columnId].Width;
                        Columns[columnId].IsVisible = FormColumns[columnId].IsVisible;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SaveColumn(string id, int width, bool isVisible, string nvarcharSymbol)
        {
            SAPbobsCOM.Recordset recordset = Core.Connection.ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;

            try
            {
                // Positional insert with no column list, so the table's column order matters: the
                // id fills the first three fields, followed by the width and a Y/N flag. For
                // example, Type at width 60 and visible gives N'Type', N'Type', N'Type', 60, N'Y'.
                recordset.DoQuery(string.Format("INSERT INTO \"@DORBEFEN_OCBCS\" VALUES ({3}'{0}', {3}'{0}', {3}'{0}', {1}, {3}'{2}')", id, width, isVisible ? "Y" : "N", nvarcharSymbol));
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }

        private void DeleteAll()
        {
            SAPbobsCOM.Recordset recordset = Core.Connection.ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;

            try
            {
                // HANA takes the quoted table name, while the other database type takes the
                // bracketed form.
                recordset.DoQuery(Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.DatabaseType_HANADB ?
                    "DELETE FROM \"@DORBEFEN_OCBCS\"" :
                    "DELETE FROM [@DORBEFEN_OCBCS]");
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }
    }
}
