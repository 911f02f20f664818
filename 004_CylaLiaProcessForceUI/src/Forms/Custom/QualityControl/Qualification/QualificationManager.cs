/*
 * Moves qualification records between a database table, the "DataMtx" matrix on a form, and the
 * qualification document API. GetDatabaseData reads every table row into QualificationData
 * entries. LoadData writes those entries into the form's "Data" table and reloads the matrix from
 * it. GetFormData reads the edited rows back, and GetDeletedFormData reads codes from a separate
 * "Delete" table, which ClearDeletedData empties. SaveData and DeleteData write entries through
 * the document API, stop at the first failure with a translated message, and return an empty
 * string when every entry succeeds.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Qualification;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification
{
    /// <summary>
    /// All members are static and keep no state of their own, so the form and the data table
    /// contents carry all state between calls.
    /// </summary>
    class QualificationManager
    {
        public QualificationManager()
        {

        }

        /// <summary>
        /// Runs an unfiltered query for four fields of the table and turns each record into an
        /// entry. OriginalCode is set equal to Code, which marks the entry as already stored:
        /// SaveData then updates it instead of adding it, and LoadData copies it into the OrgCode
        /// column.
        /// </summary>
        public static List<QualificationData> GetDatabaseData()
        {
            Core.DI.Database.QueryManager oQM = new Core.DI.Database.QueryManager();
            oQM.SimpleTableName = "@DORBEFEN_OQCQ";
            oQM.SetSimpleResultFields(new string[] { "Code", "Name", "U_Rating", "U_Remarks" });

            List<QualificationData> result = new List<QualificationData>(1);
            // The using block disposes the recordset even when the method returns early or a field
            // read throws.
            using (var oRS = oQM.ExecuteSimpleParameters(""))
            {
                int count = oRS.RecordCount;
                // An empty table yields an empty list, not null.
                if (count == 0)
                    return result;
                for (int i = 0; i < count; i++)
                {
                    QualificationData entry = new QualificationData();
                    entry.Code = oRS.Fields.Item("Code").Value;
                    entry.Name = oRS.Fields.Item("Name").Value;
                    entry.Rating = oRS.Fields.Item("U_Rating").Value;
                    entry.Remarks = oRS.Fields.Item("U_Remarks").Value;
                    entry.OriginalCode = entry.Code;
                    result.Add(entry);
                    // Without advancing the cursor, every entry would repeat the first record.
                    oRS.MoveNext();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns one entry per row of the "Data" table, including blank rows added by
        /// AddEmptyRow. A row whose OrgCode is empty comes back with an empty OriginalCode, which
        /// SaveData treats as a new record.
        /// </summary>
        public static List<QualificationData> GetFormData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            try
            {
                // Copies what the user typed in the matrix into the data table; without this,
                // GetValue would return the values from before editing.
                mtx.FlushToDataSource();
                List<QualificationData> result = new List<QualificationData>(1);
                int length = dataRows.Count;
                for (int i = 0; i < length; i++)
                {
                    QualificationData entry = new QualificationData();
                    entry.Code = dataTable.GetValue("Code", i);
                    entry.Name = dataTable.GetValue("Name", i);
                    entry.Rating = dataTable.GetValue("Rating", i);
                    entry.Remarks = dataTable.GetValue("Remarks", i);
                    entry.OriginalCode = dataTable.GetValue("OrgCode", i);
                    result.Add(entry);
                }
                return result;
            }
            finally
            {
                // Releases each COM wrapper obtained above, innermost first. The form itself
                // belongs to the caller and is not released here.
                Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                Core.DI.Tools.Memory.ReleaseComObject(mtx);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Gives the matrix a blank row to type into, numbered after the rows before it, with
        /// Rating defaulted to 0.
        /// </summary>
        public static void AddEmptyRow(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            try
            {
                // Flushing first keeps the user's unsaved edits, because LoadFromDataSourceEx at
                // the end rebuilds the matrix from the table.
                mtx.FlushToDataSource();
                int length = dataRows.Count;
                // A fresh grid holds one blank row, so a lone row with no original code is reused
                // rather than a second blank being appended; one loaded row (non-empty OrgCode),
                // no rows, or any two or more rows always get a new row.
                if ((length == 1) && (!String.IsNullOrEmpty(dataTable.GetValue("OrgCode", length - 1))) || (length != 1))
                {
                    dataRows.Add();
                }
                // This is the index of the last row, whether it was just appended or reused. For
                // example, with three rows one is added, Count becomes 4, newRow is 3, and RowNo
                // is set to 4, since RowNo counts from 1.
                int newRow = dataRows.Count - 1;
                dataTable.SetValue("RowNo", newRow, newRow + 1);
                dataTable.SetValue("Rating", newRow, 0);
                // Redraws the matrix so the new or reused row appears with its row number and zero
                // rating.
                mtx.LoadFromDataSourceEx();
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                Core.DI.Tools.Memory.ReleaseComObject(mtx);
                Core.DI.Tools.Memory.ReleaseComObject(item);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Only Code is read from the "Delete" table; every other field of the returned entries
        /// keeps its default value.
        /// </summary>
        public static List<QualificationData> GetDeletedFormData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Delete");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            try
            {
                List<QualificationData> result = new List<QualificationData>(1);
                int length = dataRows.Count;
                for (int i = 0; i < length; i++)
                {
                    QualificationData entry = new QualificationData();
                    entry.Code = dataTable.GetValue("Code", i);
                    result.Add(entry);
                }
                return result;
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Loads and deletes each entry that has a code, skipping entries with empty codes. On the
        /// first load or delete failure it returns a message naming that code. Deletions already
        /// made for earlier entries are not undone.
        /// </summary>
        public static string DeleteData(List<QualificationData> entries)
        {
            foreach (QualificationData entry in entries)
            {
                if (!String.IsNullOrEmpty(entry.Code))
                {
                    // A fresh document object is created for each entry, so no state carries over
                    // between deletions.
                    IQualification obj = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Qualification);
                    if (obj.GetByKey(entry.Code) != 0)
                    {
                        return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_DataCouldNotBeLoadedError", entry.Code);
                    }
                    else
                    {
                        if (obj.Delete() != 0)
                        {
                            return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_DataCouldNotBeDeletedError", entry.Code);
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Adds an entry when OriginalCode is empty and updates it otherwise, skipping entries with
        /// no Code. It stops at the first error or exception and returns a message naming the code,
        /// and entries saved before that point stay saved.
        /// </summary>
        public static string SaveData(List<QualificationData> entries)
        {
            foreach (QualificationData entry in entries)
            {
                if (!String.IsNullOrEmpty(entry.Code))
                {
                    if (String.IsNullOrEmpty(entry.OriginalCode))
                    {
                        IQualification obj = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Qualification);
                        try
                        {
                            obj.Code = entry.Code;
                            obj.Name = entry.Name;
                            obj.U_Rating = entry.Rating;
                            obj.U_Remarks = entry.Remarks;
                            if (obj.Add() != 0)
                            {
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_DataCouldNotBeAddedError", entry.Code);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The message includes the exception text as well as the code, so an
                            // add that throws can be told apart from one that returns a non-zero
                            // result.
                            return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_DataCouldNotBeAddedException", ex.Message, entry.Code);
                        }
                    }
                    else
                    {
                        IQualification obj = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Qualification);
                        try
                        {
                            // The record is looked up by its stored code, not by the code now
                            // shown in the grid.
                            if (obj.GetByKey(entry.OriginalCode) != 0)
                            {
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_DataCouldNotBeLoadedError", entry.OriginalCode);
                            }
                            // Renaming is refused before any field is written. For example, a row
                            // with Code "B" and OrgCode "A" returns the CodeCannotBeChanged
                            // message, and record "A" is left untouched.
                            if (entry.Code != entry.OriginalCode)
                            {
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_CodeCannotBeChangedError", entry.Code, entry.OriginalCode);
                            }
                            obj.Code = entry.Code;
                            obj.Name = entry.Name;
                            obj.U_Rating = entry.Rating;
                            obj.U_Remarks = entry.Remarks;
                            if (obj.Update() != 0)
                            {
                                return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_DataCouldNotBeUpdatedError", entry.Code);
                            }
                        }
                        catch (Exception ex)
                        {
                            return Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QCQualification_DataCouldNotBeUpdatedException", ex.Message, entry.Code);
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces the contents of the "Data" table with the given entries and shows them in the
        /// matrix. Column 1 is made non-editable on every row loaded this way.
        /// </summary>
        public static void LoadData(SAPbouiCOM.Form form, List<QualificationData> entries)
        {
            var items = form.Items;
            var mtxItem = items.Item("DataMtx");
            var mtx = mtxItem.Specific as SAPbouiCOM.Matrix;
            var mtxcs = mtx.CommonSetting;
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var dataRows = dataTable.Rows;
            try
            {
                List<int> noneEditableRows = new List<int>(1);
                // Clearing first drops any earlier rows, including a blank row, so the table holds
                // exactly one row per entry.
                dataRows.Clear();
                foreach (QualificationData entry in entries)
                {
                    dataRows.Add();
                    int newRow = dataRows.Count - 1;
                    dataTable.SetValue("RowNo", newRow, newRow + 1);
                    dataTable.SetValue("Code", newRow, entry.Code);
                    dataTable.SetValue("Name", newRow, entry.Name);
                    dataTable.SetValue("Rating", newRow, entry.Rating);
                    dataTable.SetValue("Remarks", newRow, entry.Remarks);
                    dataTable.SetValue("OrgCode", newRow, entry.OriginalCode);

                    // Data table rows count from 0 and matrix rows from 1, so table row 0 is
                    // recorded as matrix row 1.
                    noneEditableRows.Add(newRow + 1);
                }
                // The editable flags are set after this reload, so they apply to the rows it has
                // just built.
                mtx.LoadFromDataSourceEx();
                foreach (int noneEditableRow in noneEditableRows)
                {
                    // Only rows loaded here are locked; rows added later by AddEmptyRow are not.
                    mtxcs.SetCellEditable(noneEditableRow, 1, false);
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                Core.DI.Tools.Memory.ReleaseComObject(mtxcs);
                Core.DI.Tools.Memory.ReleaseComObject(mtx);
                Core.DI.Tools.Memory.ReleaseComObject(mtxItem);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Empties the "Delete" table, so GetDeletedFormData returns nothing until new rows are
        /// added to it.
        /// </summary>
        public static void ClearDeletedData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Delete");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;

            try
            {
                dataRows.Clear();
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

    }
}
