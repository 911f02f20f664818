/*
 * Moves qualification records between a database table, the form's "DataMtx" grid with its "Data"
 * and "Delete" data tables, and the qualification document API. Reading goes from the table to a
 * list of QualificationEntry and then into the grid through LoadData. Saving reads the grid back
 * through GetFormData and GetDeletedFormData, then passes the lists to SaveData and DeleteData.
 * Those two return an empty string on success, or a translated message for the first entry that
 * fails. An entry's OriginalCode decides its path: empty means a new record to add, anything else
 * is the key to load and update.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Qualification;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Qualification
{
    /// <summary>
    /// Has only static methods and keeps no fields, so all working state lives in the form's data
    /// tables between calls.
    /// </summary>
    class QualificationManager
    {
        [LogInfo]
        public static List<QualificationEntry> GetDatabaseData()
        {
            // The query reads one table and only the five listed columns, which are copied field
            // by field below.
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OQLF";
            qm.SetSimpleResultFields(new string[] { "Code", "U_Description", "U_Class", "U_Active", "U_TrainingRecord" });
            // The capacity of 1 is only a starting size, and the list grows as records are added.
            var result = new List<QualificationEntry>(1);
            // The using block disposes the recordset on both return paths and when an exception is
            // thrown.
            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
            {
                var resultCount = rs.RecordCount;
                // With zero records the block is skipped, and the empty list is returned at the
                // end of the method.
                if (resultCount != 0)
                {
                    for (int i = 0; i < resultCount; i++)
                    {
                        var entry = new QualificationEntry();
                        entry.Code = rs.Fields.Item("Code").Value;
                        entry.Name = rs.Fields.Item("U_Description").Value;
                        entry.Class = rs.Fields.Item("U_Class").Value;
                        // Only an exact "Y" counts as true, so "N", an empty value or any other
                        // text gives false.
                        entry.IsActive = rs.Fields.Item("U_Active").Value == "Y";
                        entry.IsTrainingRecord = rs.Fields.Item("U_TrainingRecord").Value == "Y";
                        // OriginalCode is set equal to Code to mark the record as already stored,
                        // so SaveData takes its update path for it rather than adding it.
                        entry.OriginalCode = entry.Code;
                        result.Add(entry);
                        // Without MoveNext every pass of the loop would read the same record
                        // again.
                        rs.MoveNext();
                    }
                    return result;
                }
            }
            return result;
        }

        [LogInfo]
        public static List<QualificationEntry> GetFormData(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("DataMtx");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;

            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;

            var result = new List<QualificationEntry>(1);
            try
            {
                // Flushing copies the user's pending cell edits into the "Data" table first;
                // without it, the values read below could miss the latest edits.
                mtx.FlushToDataSource();
                var rowCount = rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    var entry = new QualificationEntry();
                    entry.Code = dataTable.GetValue("Code", i);
                    entry.Name = dataTable.GetValue("Name", i);
                    entry.Class = dataTable.GetValue("Class", i);
                    // Uses the same exact-"Y" rule as the database read, so grid flags round-trip
                    // unchanged.
                    entry.IsActive = dataTable.GetValue("Active", i) == "Y";
                    entry.IsTrainingRecord = dataTable.GetValue("TrainRec", i) == "Y";
                    // OrgCode holds the code the row was loaded with, and LoadData fills it from
                    // the database read. A row with an empty OrgCode is treated as new by
                    // SaveData.
                    entry.OriginalCode = dataTable.GetValue("OrgCode", i);
                    result.Add(entry);
                }
                return result;
            }
            finally
            {
                // Objects are released in the reverse order they were fetched, and the finally
                // block does this even when reading throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        [LogInfo]
        public static void AddEmptyRow(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("DataMtx");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;

            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;
            try
            {
                // Flushing before changing the table keeps typed values, because
                // LoadFromDataSourceEx below redraws the grid from the table.
                mtx.FlushToDataSource();
                var rowCount = rows.Count;
                // A single row whose OrgCode is empty is taken to be the blank row the grid
                // already shows, so it is reused rather than a second blank being added; with zero
                // rows, or two or more, a new row is appended.
                if (rowCount == 1 && !string.IsNullOrEmpty(dataTable.GetValue("OrgCode", rowCount - 1)))
                {
                    // Example: one row with OrgCode "Q1" is a stored record, so a second row is
                    // added and the count becomes 2.
                    rows.Add();
                }
                else if (rowCount != 1)
                {
                    rows.Add();
                }
                // RowNo is the zero-based index plus one; the new row at index 2 gets RowNo 3.
                var currentRow = rows.Count - 1;
                dataTable.SetValue("RowNo", currentRow, currentRow + 1);
                mtx.LoadFromDataSourceEx(false);

            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        [LogInfo]
        public static List<QualificationEntry> GetDeletedFormData(SAPbouiCOM.Form form)
        {
            // Only the "Delete" table is touched here, so no matrix flush is needed. Only Code is
            // read, and the entry's other fields keep their defaults.
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Delete");
            var rows = dataTable.Rows;

            var result = new List<QualificationEntry>(1);
            try
            {
                var rowCount = rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    var entry = new QualificationEntry();
                    entry.Code = dataTable.GetValue("Code", i);
                    result.Add(entry);
                }
                return result;
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }

        [LogInfo]
        public static string DeleteData(List<QualificationEntry> entries)
        {
            // The loop stops at the first failure, and deletions already made for earlier entries
            // stay done. Entries with an empty Code are skipped.
            foreach (var entry in entries)
            {
                if (!string.IsNullOrEmpty(entry.Code))
                {
                    // A fresh document object is created for each entry.
                    IPMQualification doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFPMQualification);
                    // A nonzero result from GetByKey means the record could not be loaded, and
                    // that becomes the load error message.
                    if (doc.GetByKey(entry.Code) == 0)
                    {
                        // A result of zero means success and moves on to the next entry; any other
                        // result ends the loop with the delete error.
                        if (doc.Delete() == 0)
                            continue;
                        return Translation.GetTranslatedMessage("DORBEFEN_Qualification_DataCouldNotBeDeletedError", entry.Code);
                    }
                    return Translation.GetTranslatedMessage("DORBEFEN_Qualification_DataCouldNotBeLoadedError", entry.Code);
                }
            }
            // The empty string is the success signal for the caller.
            return "";
        }

        [LogInfo]
        public static string SaveData(List<QualificationEntry> entries)
        {
            foreach (var entry in entries)
            {
                // Rows without a Code are ignored, which includes a blank row from AddEmptyRow
                // that was never filled in.
                if (!string.IsNullOrEmpty(entry.Code))
                {
                    // An empty OriginalCode means the row never came from the database, so a new
                    // record is added.
                    if (string.IsNullOrEmpty(entry.OriginalCode))
                    {
                        IPMQualification doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFPMQualification);
                        try
                        {
                            doc.Code = entry.Code;
                            // The record's Name is given the code, while the entry's Name goes
                            // into U_Description.
                            doc.Name = entry.Code;
                            doc.U_Description = entry.Name;
                            doc.U_Class = entry.Class;
                            doc.U_Active = entry.IsActive ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                            doc.U_TrainingRecord = entry.IsTrainingRecord ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                            if (doc.Add() != 0)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Qualification_DataCouldNotBeAddedError", entry.Code);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception text and the code are both put into the message, and
                            // processing of later entries stops.
                            return Translation.GetTranslatedMessage("DORBEFEN_Qualification_DataCouldNotBeAddedException", ex.Message, entry.Code);
                        }
                    }
                    else
                    {
                        IPMQualification doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFPMQualification);
                        try
                        {
                            // The record is looked up by OriginalCode, not by Code, so it is still
                            // found if the code cell was edited.
                            if (doc.GetByKey(entry.OriginalCode) != 0)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Qualification_DataCouldNotBeLoadedError", entry.OriginalCode);
                            }

                            // Example: a row loaded as "Q1" and edited to "Q2" returns this error
                            // with both codes. Entries saved earlier in the loop stay saved.
                            if (entry.Code != entry.OriginalCode)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Qualification_CodeCannotBeChangedError", entry.Code, entry.OriginalCode);
                            }

                            doc.Code = entry.Code;
                            doc.Name = entry.Code;
                            doc.U_Description = entry.Name;
                            doc.U_Class = entry.Class;
                            doc.U_Active = entry.IsActive ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                            doc.U_TrainingRecord = entry.IsTrainingRecord ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
                            if (doc.Update() != 0)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Qualification_DataCouldNotBeUpdatedError", entry.Code);
                            }
                        }
                        catch (Exception ex)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Qualification_DataCouldNotBeUpdatedException", ex.Message, entry.Code);
                        }
                    }
                }
            }
            // Reached only when every entry with a Code was added or updated without error.
            return "";
        }

        [LogInfo]
        public static void LoadData(SAPbouiCOM.Form form, List<QualificationEntry> entries)
        {
            var items = form.Items;
            var item = items.Item("DataMtx");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;

            // CommonSetting is used after loading to change whether cells can be edited.
            var setting = mtx.CommonSetting;

            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var rows = dataTable.Rows;
            try
            {
                // Holds one-based matrix row numbers, while the data table uses zero-based
                // indexes.
                var rowsToUncheck = new List<int>(1);
                // Clearing first replaces the grid's whole contents, including any rows not yet
                // saved.
                rows.Clear();
                foreach (var entry in entries)
                {
                    rows.Add();
                    var currentRow = rows.Count - 1;
                    dataTable.SetValue("RowNo", currentRow, currentRow + 1);
                    dataTable.SetValue("Code", currentRow, entry.Code);
                    dataTable.SetValue("Name", currentRow, entry.Name);
                    dataTable.SetValue("Class", currentRow, entry.Class);
                    dataTable.SetValue("Active", currentRow, entry.IsActive ? "Y" : "N");
                    dataTable.SetValue("TrainRec", currentRow, entry.IsTrainingRecord ? "Y" : "N");
                    dataTable.SetValue("OrgCode", currentRow, entry.OriginalCode);
                    // Example: table index 0 is matrix row 1.
                    rowsToUncheck.Add(currentRow + 1);
                }
                // The grid is loaded before cell settings are applied, so that the rows being
                // changed exist in the matrix.
                mtx.LoadFromDataSourceEx(false);
                foreach (var row in rowsToUncheck)
                {
                    // Column 1 is locked for every row loaded here. Rows added later by
                    // AddEmptyRow are not in this list and stay editable.
                    setting.SetCellEditable(row, 1, false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(setting);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        [LogInfo]
        public static void ClearDeletedData(SAPbouiCOM.Form form)
        {
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Delete");
            var rows = dataTable.Rows;

            try
            {
                // After clearing, GetDeletedFormData returns an empty list until rows are added to
                // "Delete" again.
                rows.Clear();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }
    }
}
