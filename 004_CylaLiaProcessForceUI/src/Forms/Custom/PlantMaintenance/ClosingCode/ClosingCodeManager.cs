/*
 * Keeps closing-code records in step between the "@DORBEFEN_OCCD" table, a form's "DataMtx" matrix
 * with its "Data" and "Delete" data tables, and the ClosingCode document API. Records read from
 * the table go through LoadData into the "Data" table and matrix. Rows read back from the form by
 * GetFormData go to SaveData, and codes from the "Delete" table go to DeleteData. OriginalCode is
 * the shared marker: it is empty for a row meant to be added and holds the loaded key for a row
 * meant to be updated. Every form method releases the COM objects it fetched in a finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.ClosingCode;
using System;
using System.Collections.Generic;
using System.Security.Policy;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.ClosingCode
{
    /// <summary>
    /// Stateless helper: all work is in static methods, so the constructor creates nothing useful.
    /// </summary>
    class ClosingCodeManager
    {
        public ClosingCodeManager()
        {
        }

        [Log]
        public static List<ClosingCodeEntry> GetDatabaseData()
        {
            // Builds a single-table query that returns only Code, U_ClosingCodeName and U_Type.
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OCCD";
            queryManager.SetSimpleResultFields(new string[] {"Code", "U_ClosingCodeName", "U_Type"});

            // The capacity of 1 is only a starting size; the list grows with the record count.
            List<ClosingCodeEntry> result = new List<ClosingCodeEntry>(1);
            var recordset = queryManager.ExecuteSimpleParameters("");
            try
            {
                var recordCount = recordset.RecordCount;
                // With no records an empty list is returned, and the finally block still disposes
                // the recordset.
                if (recordCount == 0)
                    return result;
                for (int i = 0; i < recordCount; i++)
                {
                    var entry = new ClosingCodeEntry();
                    entry.Code = recordset.Fields.Item("Code").Value;
                    entry.Name = recordset.Fields.Item("U_ClosingCodeName").Value;
                    entry.Type = recordset.Fields.Item("U_Type").Value;
                    // Copying Code into OriginalCode marks the entry as already stored, so
                    // SaveData later takes the update branch for it instead of adding it.
                    entry.OriginalCode = entry.Code;
                    result.Add(entry);
                    // Without MoveNext every entry would repeat the first record's values.
                    recordset.MoveNext();
                }
                return result;
            }
            finally
            {
                if (recordset != null)
                    ((IDisposable)recordset).Dispose();
            }
        }

        [Log]
        public static List<ClosingCodeEntry> GetFormData(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows dataRows = dataTable.Rows;

            List<ClosingCodeEntry> result = new List<ClosingCodeEntry>(1);

            try
            {
                // Flushing copies the cell edits in the matrix into the "Data" table first;
                // without it, edits not yet flushed would be missed by GetValue.
                matrix.FlushToDataSource();
                var count = dataRows.Count;
                for (int i = 0; i < count; i++)
                {
                    var entry = new ClosingCodeEntry();
                    entry.Code = dataTable.GetValue("Code", i);
                    entry.Name = dataTable.GetValue("Name", i);
                    entry.Type = dataTable.GetValue("Type", i);
                    // OrgCode is what LoadData wrote; a row without one is treated as new by
                    // SaveData.
                    entry.OriginalCode = dataTable.GetValue("OrgCode", i);
                    result.Add(entry);
                }

                return result;
            }
            finally
            {
                // Objects are released in the reverse order of their acquisition, from the
                // innermost collection out to the form's Items.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        [Log]
        public static void AddEmptyRow(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows dataRows = dataTable.Rows;
            try
            {
                // Flushing first keeps the cell edits already made when the matrix is reloaded
                // below.
                matrix.FlushToDataSource();
                var count = dataRows.Count;
                // A single row with an empty OrgCode is reused instead of adding a second one. For
                // example, count 1 with empty OrgCode adds nothing and sets RowNo 1 on row 0;
                // count 1 with OrgCode set adds a row, giving index 1 and RowNo 2; count 0 or 3
                // always adds, giving RowNo 1 or 4.
                if (count == 1 && !string.IsNullOrEmpty(dataTable.GetValue("OrgCode", count - 1)))
                {
                    dataRows.Add();
                }
                else if (count != 1)
                {
                    dataRows.Add();
                }
                int newRowIdx = dataRows.Count - 1;
                // RowNo is one-based, so the row at index 2 shows 3.
                dataTable.SetValue("RowNo", newRowIdx, (int)(newRowIdx + 1));
                // The matrix is refreshed from the table so the new or renumbered row becomes
                // visible.
                matrix.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        [Log]
        public static List<ClosingCodeEntry> GetDeletedFormData(Form form)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Delete");
            DataRows dataRows = dataTable.Rows;

            List <ClosingCodeEntry> result = new List<ClosingCodeEntry>(1);

            try
            {
                // Only Code is read from the "Delete" table; Name, Type and OriginalCode stay at
                // their defaults, and DeleteData uses only Code.
                var count = dataRows.Count;
                for (int i = 0; i < count; i++)
                {
                    var entry = new ClosingCodeEntry();
                    entry.Code = dataTable.GetValue("Code", i);
                    result.Add(entry);
                }

                return result;
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        [Log]
        public static string DeleteData(List<ClosingCodeEntry> entries)
        {
            foreach (var item in entries)
            {
                // Entries with an empty Code are skipped silently.
                if (!string.IsNullOrEmpty(item.Code))
                {
                    // A fresh document object is created for each entry, and GetByKey returns 0
                    // when the key is found.
                    IClosingCode closingCode = UdoFactoryClass.CreateDocument("", ObjectTypes.ClosingCode);
                    if (closingCode.GetByKey(item.Code) == 0)
                    {
                        // Processing stops at the first failure, and the entries before it are
                        // already deleted. An empty string is returned only when the loop
                        // finishes.
                        if (closingCode.Delete() == 0)
                            continue;

                        return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_DataCouldNotBeDeletedError", new object[] { item.Code });
                    }

                    return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_DataCouldNotBeLoadedError", new object[] { item.Code });
                }
            }

            return "";
        }

        [Log]
        public static string SaveData(List<ClosingCodeEntry> entries)
        {
            foreach (var item in entries)
            {
                if (!string.IsNullOrEmpty(item.Code))
                {
                    // An empty OriginalCode means the row did not come from LoadData, so it is
                    // added; otherwise the stored record is updated.
                    if (string.IsNullOrEmpty(item.OriginalCode))
                    {
                        IClosingCode closingCode = UdoFactoryClass.CreateDocument("", ObjectTypes.ClosingCode);
                        try
                        {
                            closingCode.Code = item.Code;
                            // Name is set to the code as well, while the display text goes into
                            // U_ClosingCodeName.
                            closingCode.Name = item.Code;
                            closingCode.U_ClosingCodeName = item.Name;
                            closingCode.U_Type = ConvertType(item.Type);

                            // A non-zero result from Add ends the whole save, and earlier entries
                            // stay written.
                            if (closingCode.Add() != 0)
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_DataCouldNotBeAddedError", new object[] { item.Code });
                            continue;
                        }
                        catch (Exception ex)
                        {
                            return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_DataCouldNotBeAddedException", new object[] { ex.Message, item.Code });
                        }
                    }
                    else
                    {
                        IClosingCode closingCode = UdoFactoryClass.CreateDocument("", ObjectTypes.ClosingCode);

                        try
                        {
                            // The record is loaded by OriginalCode, the key it was read under, not
                            // by the value now in the row.
                            if (closingCode.GetByKey(item.OriginalCode) != 0)
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_DataCouldNotBeLoadedError", new object[] { item.OriginalCode });

                            // A changed code is rejected rather than renaming the record, so a key
                            // can't be changed through this path.
                            if (item.Code != item.OriginalCode)
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_CodeCannotBeChangedError", new object[] { item.Code, item.OriginalCode });

                            closingCode.Code = item.Code;
                            closingCode.Name = item.Code;
                            closingCode.U_ClosingCodeName = item.Name;
                            closingCode.U_Type = ConvertType(item.Type);
                            // Update writes the loaded record; as with Add, the first error
                            // returns and earlier entries remain saved.
                            if (closingCode.Update() != 0)
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_DataCouldNotBeUpdatedError", new object[] { item.Code });
                        }
                        catch (Exception ex)
                        {
                            return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ClosingCode_DataCouldNotBeUpdatedException", new object[] { ex.Message, item.Code });
                        }
                    }
                }
            }

            // An empty string is returned only after every entry is handled without an error.
            return "";
        }

        [Log]
        public static void LoadData(Form form, List<ClosingCodeEntry> entries)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            CommonSetting commonSetting = matrix.CommonSetting;
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows dataRows = dataTable.Rows;

            try
            {
                // These are one-based matrix row numbers for the rows loaded here, collected so
                // their cells can be locked after the matrix is filled.
                var dataRows2Lock = new List<int>(1);

                // Clearing first replaces the table contents instead of appending, so rows added
                // or edited before are dropped.
                dataRows.Clear();
                foreach (var entry in entries)
                {
                    dataRows.Add();
                    int newRowIdx = dataRows.Count - 1;
                    dataTable.SetValue("RowNo", newRowIdx, (int)(newRowIdx + 1));
                    dataTable.SetValue("Code", newRowIdx, entry.Code);
                    dataTable.SetValue("Name", newRowIdx, entry.Name);
                    dataTable.SetValue("Type", newRowIdx, entry.Type);
                    dataTable.SetValue("OrgCode", newRowIdx, entry.OriginalCode);
                    // newRowIdx + 1 turns the zero-based table index into the matrix row number
                    // used by SetCellEditable.
                    dataRows2Lock.Add(newRowIdx + 1);
                }
                // Locking happens after the reload, once the matrix holds the rows, so that column
                // 1 of every loaded row is made read-only.
                matrix.LoadFromDataSourceEx();
                foreach (var idx in dataRows2Lock)
                    commonSetting.SetCellEditable(idx, 1, false);
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        [Log]
        public static void ClearDeletedData(Form form)
        {
            DataSource dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Delete");
            DataRows dataRows = dataTable.Rows;

            try
            {
                // Empties the "Delete" table, so codes already passed to DeleteData are not read
                // again by GetDeletedFormData.
                dataRows.Clear();
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Maps the one-letter type stored in the row to the enum. For example, "F" gives Failure,
        /// while an unknown value such as "X", or null, falls to the default and gives Available.
        /// </summary>
        private static ClosingCodeType ConvertType(string value)
        {
            switch (value)
            {
                case "A":
                    return ClosingCodeType.Available;
                case "C":
                    return ClosingCodeType.CorrectiveMaintenance;
                case "F":
                    return ClosingCodeType.Failure;
                case "P":
                    return ClosingCodeType.PreventiveMen;
                default:
                    return ClosingCodeType.Available;
            }
        }
    }
}
