/*
 * Moves condition records between a user table, the form's "Data" and "Delete" data tables behind
 * the "DataMtx" matrix, and the condition UDO. GetDatabaseData reads the stored rows, LoadData
 * writes them into the grid, and GetFormData reads the grid back after flushing it. SaveData adds
 * entries that have no original code and updates the others, while GetDeletedFormData and
 * DeleteData remove the codes collected in the "Delete" table, which ClearDeletedData empties.
 * Every form helper releases the COM objects it fetched in a finally block, and the save and
 * delete helpers stop at the first failure and return a translated message, or an empty string
 * when all succeed.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Condition;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Condition
{
    internal class ConditionManager
    {
        /// <summary>
        /// Excluded from PostSharp logging by the attribute; the constructor does nothing, since
        /// every member of the class is static.
        /// </summary>
        [Log(AttributeExclude = true)]
        public ConditionManager()
        { }

        /// <summary>
        /// Reads every row of the table, with no filter parameters, into entries holding Code,
        /// U_Description and U_ClassCode, and returns an empty list when the recordset has no
        /// records.
        /// </summary>
        public static List<ConditionEntry> GetDatabaseData()
        {
            var queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OICN";
            queryManager.SetSimpleResultFields(
                "Code", "U_Description", "U_ClassCode"
            );

            var result = new List<ConditionEntry>(1);

            var rs = queryManager.ExecuteSimpleParameters("");

            try
            {
                var count = rs.RecordCount;

                if (count == 0)
                    return result;

                for (var i = 0; i < count; i++)
                {
                    var entry = new ConditionEntry
                    {
                        Code = (string) rs.Fields.Item("Code").Value,
                        Description = (string) rs.Fields.Item("U_Description").Value,
                        ClassCode = (string) rs.Fields.Item("U_ClassCode").Value,
                    };
                    // Marking the entry with its own code as original makes SaveData treat it as
                    // an existing record to load and update, rather than one to add.
                    entry.OriginalCode = entry.Code;
                    result.Add(entry);

                    // Advances the recordset; without it each entry would repeat the first
                    // record's values.
                    rs.MoveNext();
                }
                return result;
            }
            finally
            {
                // Runs on the early empty return and when a field read or cast throws, so the
                // recordset is disposed on every path.
                if (rs != null)
                {
                    rs.Dispose();
                    rs = null;
                }
            }
        }

        /// <summary>
        /// Builds one entry per row of the "Data" table, taking OrgCode as the original code, which
        /// is empty for rows that LoadData did not fill.
        /// </summary>
        public static List<ConditionEntry> GetFormData(Form form)
        {
            var items = form.Items;
            var mtxItem = items.Item("DataMtx");
            var mtx = mtxItem.Specific as Matrix;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;

            var result = new List<ConditionEntry>(1);

            try
            {
                // Writes values typed into the matrix back to the table, so edits not yet
                // committed are included in the result.
                mtx.FlushToDataSource();

                var count = rows.Count;
                for (var i = 0; i < count; i++)
                {
                    var entry = new ConditionEntry
                    {
                        Code = dataTable.GetValue("Code", i),
                        Description = dataTable.GetValue("Desc", i),
                        ClassCode = dataTable.GetValue("ClassCode", i),
                        OriginalCode = dataTable.GetValue("OrgCode", i),
                    };

                    result.Add(entry);
                }

                return result;
            }
            finally
            {
                // Releases the wrappers in reverse order of fetching, on success and on exception
                // alike.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(mtxItem);
                Memory.ReleaseComObject(items);
            }
        }

        public static void AddEmptyRow(Form form)
        {
            var items = form.Items;
            var mtxItem = items.Item("DataMtx");
            var mtx = mtxItem.Specific as Matrix;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;

            try
            {
                mtx.FlushToDataSource();

                var count = rows.Count;
                // A single row with an empty original code and an empty code is treated as the
                // blank row left on an empty grid, so it is reused instead of adding a second one.
                // A single row that holds a loaded record or a typed code, or any other count
                // including zero, gets a new row appended.
                if (count == 1 && (!string.IsNullOrEmpty(dataTable.GetValue("OrgCode", count-1))
                    || !string.IsNullOrEmpty(dataTable.GetValue("Code", count-1))))
                {
                    rows.Add();    
                } else if (count != 1) {
                    rows.Add();    
                }
                
                // For example, three rows become four, so index 3 gets RowNo 4; a single blank row
                // is reused, so index 0 gets RowNo 1.
                var index = rows.Count - 1;
                dataTable.SetValue("RowNo", index, index + 1);

                // Pushes the table back into the matrix so the added or renumbered row is shown.
                mtx.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(mtxItem);
                Memory.ReleaseComObject(items);
            }
        }


        /// <summary>
        /// Reads only the Code column of the "Delete" table, so the other fields of each entry keep
        /// their defaults.
        /// </summary>
        public static List<ConditionEntry> GetDeletedFormData(Form form)
        {
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Delete");
            var rows = dataTable.Rows;

            var result = new List<ConditionEntry>(1);

            try
            {
                var count = rows.Count;
                for (var i = 0; i < count; i++)
                {
                    var entry = new ConditionEntry
                    {
                        Code = dataTable.GetValue("Code", i),
                    };

                    result.Add(entry);
                }

                return result;
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// For each entry with a code, loads the condition by that code and deletes it; a nonzero
        /// result from GetByKey or Delete returns a translated message naming the code, and
        /// deletions already done stay done. Exceptions are not caught here and reach the caller.
        /// </summary>
        public static string DeleteData(List<ConditionEntry> entries)
        {
            foreach (var entry in entries)
            {
                if (string.IsNullOrEmpty(entry.Code))
                    continue;

                ICondition iCondition = null;


                // A new UDO object is created for each entry, so no state carries over from the
                // previous code.
                iCondition = UdoFactoryClass.CreateDocument("", ObjectTypes.Condition);
                if (iCondition.GetByKey(entry.Code) != 0)
                {
                    return Translation.GetTranslatedMessage("DORBEFEN_Condition_DataCouldNotBeLoadedError", entry.Code);
                }

                if (iCondition.Delete() != 0)
                {
                    return Translation.GetTranslatedMessage("DORBEFEN_Condition_DataCouldNotBeDeletedError", entry.Code);
                }
            }

            return "";
        }

        /// <summary>
        /// Entries with an empty code, such as the blank row AddEmptyRow leaves, are skipped.
        /// Entries whose original code is empty are added, and the others are loaded by their
        /// original code and updated. The first failure, as a nonzero result or an exception,
        /// returns a translated message, and entries saved before it stay saved.
        /// </summary>
        public static string SaveData(List<ConditionEntry> entries)
        {
            foreach (var entry in entries)
            {
                if (string.IsNullOrEmpty(entry.Code))
                    continue;


                ICondition iCondition;
                // Add
                if (string.IsNullOrEmpty(entry.OriginalCode))
                {
                    iCondition = UdoFactoryClass.CreateDocument("", ObjectTypes.Condition);

                    try
                    {
                        iCondition.Code = entry.Code;
                        // The name is set to the same value as the code.
                        iCondition.Name = entry.Code;
                        iCondition.U_Description = entry.Description;
                        iCondition.U_ClassCode = entry.ClassCode;
                                                
                        if (iCondition.Add() != 0)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Condition_DataCouldNotBeAddedError", entry.Code);
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception text and the code both go into the message.
                        return Translation.GetTranslatedMessage("DORBEFEN_Condition_DataCouldNotBeAddedException",
                            e.Message, entry.Code);
                    }

                    // Skips the update path below, which is only for entries loaded from the
                    // table.
                    continue;
                }

                iCondition = UdoFactoryClass.CreateDocument("", ObjectTypes.Condition);
                try
                {
                    // Loads by the original code, the key the row was loaded with, not by the code
                    // as edited.
                    if (iCondition.GetByKey(entry.OriginalCode) != 0)
                    {
                        return Translation.GetTranslatedMessage("DORBEFEN_Condition_DataCouldNotBeLoadedError",
                            entry.OriginalCode);
                    }

                    // A changed key is rejected: a row loaded as "A" and edited to "B" returns the
                    // error with both codes and is not updated. The load comes first, so a missing
                    // original record reports the load error instead.
                    if (entry.Code != entry.OriginalCode)
                    {
                        return Translation.GetTranslatedMessage("DORBEFEN_Condition_CodeCannotBeChangedError",
                            entry.Code, entry.OriginalCode);
                    }

                    iCondition.Code = entry.Code;
                    iCondition.Name = entry.Code;
                    iCondition.U_Description = entry.Description;
                    iCondition.U_ClassCode = entry.ClassCode;
                    
                    if (iCondition.Update() != 0)
                    {
                        return Translation.GetTranslatedMessage("DORBEFEN_Condition_DataCouldNotBeUpdatedError", entry.Code);
                    }
                }
                catch (Exception e)
                {
                    return Translation.GetTranslatedMessage("DORBEFEN_Condition_DataCouldNotBeUpdatedException", e.Message, entry.Code);
                }
            }

            return "";
        }

        /// <summary>
        /// Replaces the whole "Data" table with one row per entry, numbering RowNo from 1, then
        /// reloads the matrix and makes column 1 uneditable on every loaded row. The matrix rows
        /// are 1-based, so table index 0 is matrix row 1; two entries lock rows 1 and 2.
        /// </summary>
        public static void LoadData(Form form, List<ConditionEntry> entries)
        {
            var items = form.Items;
            var mtxItem = items.Item("DataMtx");
            var mtx = mtxItem.Specific as Matrix;
            var settings = mtx.CommonSetting;
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;

            try
            {
                var uneditableRows = new List<int>(1);
                rows.Clear();
                foreach (var entry in entries)
                {
                    rows.Add();
                    var index = rows.Count - 1;
                    dataTable.SetValue("RowNo", index, index + 1);
                    dataTable.SetValue("Code", index, entry.Code);
                    dataTable.SetValue("Desc", index, entry.Description);
                    dataTable.SetValue("ClassCode", index, entry.ClassCode);
                    dataTable.SetValue("OrgCode", index, entry.OriginalCode);
                    uneditableRows.Add(index+1);
                }

                // The cells are locked only after the matrix has been loaded from the table, so
                // that the matrix rows they refer to exist.
                mtx.LoadFromDataSourceEx();
                foreach (var uneditableRowIndex in uneditableRows)
                {
                    settings.SetCellEditable(uneditableRowIndex, 1, false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(settings);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(mtxItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Removes all rows from the "Delete" table; until rows are added again, GetDeletedFormData
        /// then returns an empty list.
        /// </summary>
        public static void ClearDeletedData(Form form)
        {
            var dataSources = form.DataSources;
            var dataTables = dataSources.DataTables;
            var dataTable = dataTables.Item("Delete");
            var rows = dataTable.Rows;

            try
            {
                rows.Clear();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
