/*
 * Moves priority records between the user table @DORBEFEN_OPRI, the form's "Data" DataTable behind
 * the matrix "DataMtx", and a separate "Delete" DataTable. GetDatabaseData and LoadData fill the
 * matrix, and GetFormData and GetDeletedFormData read the user's edits back as PriorityEntry
 * lists. SaveData and DeleteData then write those lists through the Priority UDO. The form's data
 * tables are the shared state, and an entry's OriginalCode separates rows that already exist in
 * the database (non-empty) from new ones (empty). Codes H, M and L and entries flagged as default
 * are shielded from creation, deletion and most edits.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Priority;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Validators;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority
{
    class PriorityManager
    {
        public static List<PriorityEntry> GetDatabaseData()
        {
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OPRI";
                qm.SetSimpleResultFields("Code", "U_Description", "U_Order", "U_IsDefault");

                List<PriorityEntry> entries = new List<PriorityEntry>(1);

                using (var rs = qm.ExecuteSimpleParameters(""))
                {
                    // A zero count returns the empty list before the loop touches any fields.
                    var count = rs.RecordCount;
                    if (count == 0)
                        return entries;

                    for (int i = 0; i < count; i++)
                    {
                        PriorityEntry entry = new PriorityEntry();
                        entry.Code = rs.Fields.Item("Code").Value;
                        entry.Name = rs.Fields.Item("U_Description").Value;
                        entry.Order = rs.Fields.Item("U_Order").Value;
                        // Only the exact string "Y" maps to Yes; any other stored value, including
                        // an empty one, becomes No.
                        entry.IsDefault = rs.Fields.Item("U_IsDefault").Value == "Y" ? YesNoType.Yes : YesNoType.No;
                        // Setting OriginalCode equal to Code marks each database row as existing,
                        // so SaveData updates it instead of adding it.
                        entry.OriginalCode = entry.Code;
                        entries.Add(entry);
                        // Advancing per iteration keeps the loop index and the recordset position
                        // in step; without it every entry would repeat the first record.
                        rs.MoveNext();
                    }
                    return entries;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the entry list from the "Data" DataTable in row order, including the OrgCode
        /// column that LoadData wrote, so SaveData can tell new rows from existing ones.
        /// </summary>
        public static List<PriorityEntry> GetFormData(Form form)
        {
            try
            {

                Items items = form.Items;
                SAPbouiCOM.Item mtxItem = items.Item("DataMtx");
                Matrix mtx = mtxItem.Specific as Matrix;
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;

                DataTable dt = dataTables.Item("Data");

                DataRows rows = dt.Rows;
                List<PriorityEntry> entries = new List<PriorityEntry>(1);

                try
                {
                    // Flushing first pushes values the user typed into the matrix into the
                    // DataTable; without it, unsaved cell edits would be missing from the result.
                    mtx.FlushToDataSource();
                    int count = rows.Count;

                    for (int i = 0; i < count; i++)
                    {
                        PriorityEntry entry = new PriorityEntry();
                        entry.Code = dt.GetValue("Code", i);
                        entry.Name = dt.GetValue("Name", i);
                        entry.Order = dt.GetValue("Order", i);
                        entry.IsDefault = dt.GetValue("IsDefault", i) == "Y" ? YesNoType.Yes : YesNoType.No;
                        entry.OriginalCode = dt.GetValue("OrgCode", i);
                        entries.Add(entry);
                    }
                }
                finally
                {
                    // Every COM object obtained above is passed to Memory.ReleaseComObject in the
                    // finally block, so this also runs when reading a row throws.
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(mtxItem);
                    Memory.ReleaseComObject(items);
                }
                return entries;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Makes sure the matrix ends with a row that has no original code and numbers that last
        /// row.
        /// </summary>
        public static void AddEmptyRow(Form form)
        {
            try
            {

                Items items = form.Items;
                SAPbouiCOM.Item mtxItem = items.Item("DataMtx");
                Matrix mtx = mtxItem.Specific as Matrix;
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;

                DataTable dt = dataTables.Item("Data");
                DataRows rows = dt.Rows;
                try
                {
                    mtx.FlushToDataSource();
                    int lastRowsCount = rows.Count;
                    // A row is added unless the table holds exactly one row with an empty OrgCode.
                    // Example: 3 rows leads to an add and 4 rows; 1 row with OrgCode "H" leads to
                    // an add; 1 row with an empty OrgCode is left as it is.
                    if (lastRowsCount == 0 || (lastRowsCount == 1 && !string.IsNullOrEmpty(dt.GetValue("OrgCode", lastRowsCount - 1))) || lastRowsCount > 1)
                    {
                        //A single row without an original code is already the empty row
                        rows.Add();
                    }
                    // RowNo is 1-based. With 4 rows, index 3 gets RowNo 4; in the no-add case,
                    // index 0 gets RowNo 1.
                    int lastRowNo = rows.Count - 1;
                    dt.SetValue("RowNo", lastRowNo, lastRowNo + 1);
                    // Reloading the matrix from the DataTable makes the new or renumbered row
                    // visible.
                    mtx.LoadFromDataSourceEx();
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(mtxItem);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads only the Code column of the "Delete" table, so every other field of the returned
        /// entries keeps its default value.
        /// </summary>
        public static List<PriorityEntry> GetDeletedFormData(Form form)
        {
            try
            {
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;

                DataTable dt = dataTables.Item("Delete");

                DataRows rows = dt.Rows;
                List<PriorityEntry> entries = new List<PriorityEntry>(1);
                try
                {
                    int count = rows.Count;

                    for (int i = 0; i < count; i++)
                    {
                        PriorityEntry entry = new PriorityEntry();
                        entry.Code = dt.GetValue("Code", i);
                        entries.Add(entry);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                }
                return entries;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes each entry's record through the Priority UDO and returns an empty string on
        /// success or the translated message for the first failure. Processing stops at that
        /// failure, and records deleted before it stay deleted.
        /// </summary>
        public static string DeleteData(List<PriorityEntry> entries)
        {

            try
            {
                string returnValue = "";
                foreach (var entry in entries)
                {
                    // Entries without a code, such as a blank trailing row, are ignored.
                    if (String.IsNullOrEmpty(entry.Code))
                        continue;
                    var priorityDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Priority) as IPriority;
                    // The predefined codes H, M and L and any entry flagged as default are skipped
                    // silently, so they are never deleted.
                    if ((entry.Code == "H") || (entry.Code == "M") || (entry.Code == "L") || entry.IsDefault == YesNoType.Yes)
                        continue;

                    // A non-zero result from GetByKey or Delete is treated as failure.
                    if (priorityDocument.GetByKey(entry.Code) != 0)
                    {
                        returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_DataCouldNotBeLoadedError", entry.Code);
                        break;
                    }
                    if (priorityDocument.Delete() != 0)
                    {
                        returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_DataCouldNotBeDeletedError", entry.Code);
                        break;
                    }
                }
                return returnValue;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds new entries and updates existing ones through the Priority UDO, returning an empty
        /// string when all succeed or the translated message for the first error or exception,
        /// after which no further entries are processed.
        /// </summary>
        public static string SaveData(List<PriorityEntry> entries)
        {
            try
            {
                string returnValue = "";
                foreach (var entry in entries)
                {
                    if (String.IsNullOrEmpty(entry.Code))
                        continue;

                    // An empty OriginalCode means the row did not come from the database.
                    if (String.IsNullOrEmpty(entry.OriginalCode))
                    {
                        //This means it's new entry
                        var priorityDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Priority) as IPriority;
                        try
                        {
                            priorityDocument.Code = entry.Code;
                            // The record's Name is set to the code, and the entry's Name goes to
                            // U_Description.
                            priorityDocument.Name = entry.Code;
                            priorityDocument.U_Order = entry.Order;
                            priorityDocument.U_Description = entry.Name;
                            priorityDocument.U_IsDefault = entry.IsDefault;

                            //Cannot create predefined code
                            if (priorityDocument.Code == "H" || priorityDocument.Code == "M" || priorityDocument.Code == "L" || priorityDocument.U_IsDefault == YesNoType.Yes)
                                continue;

                            if (priorityDocument.Add() != 0)
                            {
                                returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_DataCouldNotBeAddedError", entry.Code);
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception from one entry becomes the returned message, which also
                            // carries e.Message, and stops the loop instead of propagating.
                            returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_DataCouldNotBeAddedException", e.Message, entry.Code);
                            break;
                        }
                    }
                    else
                    {
                        var priorityDocument = UdoFactoryClass.CreateDocument("", ObjectTypes.Priority) as IPriority;
                        try
                        {
                            // The stored record is looked up by OriginalCode, the key it was
                            // loaded with, not by the possibly edited Code.
                            if (priorityDocument.GetByKey(entry.OriginalCode) != 0)
                            {
                                returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_DataCouldNotBeLoadedError", entry.OriginalCode);
                                break;
                            }

                            // Renaming a key is refused: any mismatch ends the save with an error
                            // naming both codes.
                            if (entry.Code != entry.OriginalCode)
                            {
                                returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_CodeCannotBeChangedError", entry.Code, entry.OriginalCode);
                                break;
                            }

                            // This test uses the stored record's values, not the entry's. For H,
                            // M, L or a stored default, description and default flag stay
                            // unchanged. Example: entry H with order 5 only gets U_Order = 5.
                            if (priorityDocument.Code != "H" && priorityDocument.Code != "M" && priorityDocument.Code != "L" && priorityDocument.U_IsDefault != YesNoType.Yes)
                            {
                                priorityDocument.Code = entry.Code;
                                priorityDocument.Name = entry.Code;
                                priorityDocument.U_Description = entry.Name;
                                priorityDocument.U_IsDefault = entry.IsDefault;
                            }
                            // Order is written for every existing record, protected ones included.
                            priorityDocument.U_Order = entry.Order;
                            if (priorityDocument.Update() != 0)
                            {
                                returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_DataCouldNotBeUpdatedError", entry.Code);
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            returnValue = Translation.GetTranslatedMessage("DORBEFEN_Priority_DataCouldNotBeUpdatedException", e.Message, entry.Code);
                            break;
                        }
                    }
                }

                return returnValue;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Replaces the contents of the "Data" table with the given entries, shows them in the
        /// matrix and makes the column at index 1 read-only on every loaded row.
        /// </summary>
        public static void LoadData(Form form, List<PriorityEntry> entries)
        {
            try
            {

                Items items = form.Items;
                SAPbouiCOM.Item mtxItem = items.Item("DataMtx");
                Matrix mtx = mtxItem.Specific as Matrix;
                CommonSetting commonSetting = mtx.CommonSetting;
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;

                DataTable dt = dataTables.Item("Data");

                DataRows rows = dt.Rows;
                try
                {
                    List<int> lockedIndices = new List<int>(1);
                    // Clearing first means the table holds exactly the passed entries afterwards,
                    // with RowNo running 1..n.
                    rows.Clear();
                    foreach (PriorityEntry entry in entries)
                    {
                        rows.Add();
                        int index = rows.Count - 1;
                        dt.SetValue("RowNo", index, index + 1);
                        dt.SetValue("Code", index, entry.Code);
                        dt.SetValue("Name", index, entry.Name);
                        dt.SetValue("Order", index, entry.Order);
                        dt.SetValue("IsDefault", index, entry.IsDefault == YesNoType.Yes ? "Y" : "N");
                        dt.SetValue("OrgCode", index, entry.OriginalCode);
                        // Row numbers are stored 1-based (index + 1) for SetCellEditable. Example:
                        // the third entry at index 2 locks matrix row 3.
                        lockedIndices.Add(index + 1);
                    }
                    // The cells are locked only after the matrix has been loaded from the
                    // DataTable, so the rows being locked already exist in the matrix.
                    mtx.LoadFromDataSourceEx();
                    foreach (int index in lockedIndices)
                    {
                        commonSetting.SetCellEditable(index, 1, false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(commonSetting);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(mtxItem);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Empties the "Delete" DataTable so codes already collected there are not returned by a
        /// later GetDeletedFormData.
        /// </summary>
        public static void ClearDeletedData(Form form)
        {
            try
            {
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dt = dataTables.Item("Delete");
                DataRows rows = dt.Rows;
                try
                {
                    rows.Clear();
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
