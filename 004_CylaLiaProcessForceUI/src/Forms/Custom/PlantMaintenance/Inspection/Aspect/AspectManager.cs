/*
 * Moves inspection aspect records between a user table, an SAPbouiCOM form and the aspect document
 * API. GetDatabaseData reads stored rows into AspectEntry objects, LoadData writes them into the
 * form's "Data" table and matrix, and GetFormData reads the edited rows back. SaveData then adds
 * or updates each entry, while DeleteData removes the codes gathered by GetDeletedFormData from
 * the "Delete" table; both return an empty string on success or a translated message for the first
 * failure. OriginalCode links a grid row to its stored record: empty means add, set means update.
 * Every form method releases the COM objects it fetched in a finally block.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Aspect;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Aspect
{
    class AspectManager
    {
        /// <summary>
        /// Every member is static, so an instance holds no state.
        /// </summary>
        public AspectManager()
        {
        }

        /// <summary>
        /// Runs an unfiltered query over the aspect user table and turns each record into an
        /// AspectEntry, converting the stored text flags into enums.
        /// </summary>
        public static List<AspectEntry> GetDatabaseData()
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OIAS";
            qm.SetSimpleResultFields("Code", "U_Description", "U_TimeDependency", "U_ClassCode", "U_MeterUnit", "U_MeterUnitName", "U_OutOfService", "U_RandomResult");
            List<AspectEntry> list = new List<AspectEntry>(1);

            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
            {
                int count = rs.RecordCount;
                // Returns the empty list at once when the table has no records.
                if (count == 0) return list;
                for (int i = 0; i < count; i++)
                {
                    AspectEntry entry = new AspectEntry();
                    entry.Code = rs.Fields.Item("Code").Value;
                    entry.Description = rs.Fields.Item("U_Description").Value;
                    // Only "LI" maps to LifeTimeLimit; any other stored value, empty included,
                    // becomes TimeInterval.
                    entry.TimeDependency = rs.Fields.Item("U_TimeDependency").Value == "LI" ? TimeDependencyType.LifeTimeLimit : TimeDependencyType.TimeInterval;
                    entry.ClassCode = rs.Fields.Item("U_ClassCode").Value;
                    entry.MeterUnit = rs.Fields.Item("U_MeterUnit").Value;
                    entry.MeterUnitName = rs.Fields.Item("U_MeterUnitName").Value;
                    // Only "Y" counts as Yes; "N", empty or anything else gives No. The same rule
                    // applies to RandomResult below.
                    entry.OutOfService = rs.Fields.Item("U_OutOfService").Value == "Y" ? YesNoType.Yes : YesNoType.No;
                    entry.RandomResult = rs.Fields.Item("U_RandomResult").Value == "Y" ? YesNoType.Yes : YesNoType.No;
                    // Copying Code into OriginalCode marks the entry as already stored, so
                    // SaveData updates it instead of adding it.
                    entry.OriginalCode = entry.Code;
                    list.Add(entry);
                    // Without MoveNext the loop would read the first record count times.
                    rs.MoveNext();
                }
            }
            return list;
        }

        /// <summary>
        /// Rebuilds the AspectEntry list from the "Data" table behind the "DataMtx" matrix, so it
        /// reflects the grid as the user left it.
        /// </summary>
        public static List<AspectEntry> GetFormData(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix mtx = item.Specific as Matrix;
            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows rows = dt.Rows;
            List<AspectEntry> list = new List<AspectEntry>(1);
            try
            {
                // Pushes pending matrix edits into the data table; without it, values typed into
                // the grid would not be read.
                mtx.FlushToDataSource();
                int count = rows.Count;
                for (int i = 0; i < count; i++)
                {
                    AspectEntry entry = new AspectEntry();
                    entry.Code = dt.GetValue("Code", i);
                    entry.Description = dt.GetValue("Desc", i);
                    var timeDep = dt.GetValue("TimeDep", i).ToString();
                    // Uses the same rule as the database read, so a row left at AddEmptyRow's "LI"
                    // default reads as LifeTimeLimit.
                    entry.TimeDependency = timeDep == "LI" ? TimeDependencyType.LifeTimeLimit : TimeDependencyType.TimeInterval;
                    entry.ClassCode = dt.GetValue("ClassCode", i);
                    entry.MeterUnit = dt.GetValue("MeterUnit", i);
                    entry.MeterUnitName = dt.GetValue("MtUnitName", i);
                    var outService = dt.GetValue("OutService", i).ToString();
                    entry.OutOfService = outService == "Y" ? YesNoType.Yes : YesNoType.No;
                    var random = dt.GetValue("RandomRst", i).ToString();
                    entry.RandomResult = random == "Y" ? YesNoType.Yes : YesNoType.No;
                    // AddEmptyRow never sets OrgCode, so rows added in the grid keep it empty and
                    // are added, not updated, by SaveData.
                    entry.OriginalCode = dt.GetValue("OrgCode", i);
                    list.Add(entry);
                }
            }
            finally
            {
                // Releases the COM objects in reverse order of fetching, also when reading throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
            return list;
        }

        /// <summary>
        /// Appends a blank row to the grid, numbering it and defaulting its time dependency, while
        /// keeping the user's existing edits.
        /// </summary>
        public static void AddEmptyRow(Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix mtx = item.Specific as Matrix;
            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows rows = dt.Rows;
            try
            {
                // Flushing first keeps current edits, because LoadFromDataSourceEx at the end
                // redraws the matrix from the data table.
                mtx.FlushToDataSource();
                int count = rows.Count;
                // The data table seems to keep one row even when the grid is empty, so that row is
                // reused unless it already holds a saved record (a non-empty OrgCode). From two
                // rows up, and with zero rows, a new row is appended.
                if (count == 1 && !string.IsNullOrEmpty(dt.GetValue("OrgCode", count - 1)))
                {
                    rows.Add(1);
                }
                else if (count != 1)
                {
                    rows.Add(1);
                }
                // With 0 rows a row is added, so idx is 0 and RowNo is 1. With 1 row and an empty
                // OrgCode nothing is added, and row 0 is reused. With 3 rows a row is added, so
                // idx is 3 and RowNo is 4.
                int idx = rows.Count - 1;
                dt.SetValue("RowNo", idx, idx + 1);
                // Gives the new row the "LI" value, which reads back as LifeTimeLimit.
                dt.SetValue("TimeDep", idx, "LI");
                mtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Reads only the Code column of the "Delete" table; the other fields of each entry stay at
        /// their defaults, and DeleteData needs only the code.
        /// </summary>
        public static List<AspectEntry> GetDeletedFormData(Form form)
        {
            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Delete");
            DataRows rows = dt.Rows;
            List<AspectEntry> list = new List<AspectEntry>(1);
            try
            {
                int count = rows.Count;
                for (int i = 0; i < count; i++)
                {
                    AspectEntry entry = new AspectEntry();
                    entry.Code = dt.GetValue("Code", i);
                    list.Add(entry);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
            }
            return list;
        }

        /// <summary>
        /// Deletes each entry by loading it by Code and then calling Delete. Entries with an empty
        /// Code are skipped. The method stops at the first load or delete failure and returns its
        /// message, so entries earlier in the list are already deleted. An empty string means all
        /// succeeded or the list was empty.
        /// </summary>
        public static string DeleteData(List<AspectEntry> entries)
        {
            foreach (AspectEntry entry in entries)
            {

                if (!string.IsNullOrEmpty(entry.Code))
                {
                    // Each entry gets a fresh document object, so no loaded state carries over
                    // between entries.
                    IAspect doc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Aspect);
                    // A result of 0 means success, both here and for Delete.
                    if (doc.GetByKey(entry.Code) == 0)
                    {
                        if (doc.Delete() == 0)
                        {
                            continue;
                        }
                        else
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Aspect_DataCouldNotBeDeletedError", entry.Code);
                        }
                    }
                    else
                    {
                        return Translation.GetTranslatedMessage("DORBEFEN_Aspect_DataCouldNotBeLoadedError", entry.Code);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Writes each entry with a non-empty Code. An empty OriginalCode leads to Add, and a set
        /// one to GetByKey plus Update. The method returns at the first failure or exception, so
        /// earlier entries stay saved.
        /// </summary>
        public static string SaveData(List<AspectEntry> entries)
        {
            foreach (AspectEntry entry in entries)
            {
                if (!string.IsNullOrEmpty(entry.Code))
                {
                    if (string.IsNullOrEmpty(entry.OriginalCode))
                    {
                        IAspect doc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Aspect);
                        try
                        {
                            // Code also serves as Name for the new record.
                            doc.Code = entry.Code;
                            doc.Name = entry.Code;
                            doc.U_Description = entry.Description;
                            doc.U_TimeDependency = entry.TimeDependency;
                            doc.U_ClassCode = entry.ClassCode;
                            doc.U_MeterUnit = entry.MeterUnit;
                            doc.U_MeterUnitName = entry.MeterUnitName;
                            doc.U_OutOfService = entry.OutOfService;
                            doc.U_RandomResult = entry.RandomResult;
                            if (doc.Add() != 0)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Aspect_DataCouldNotBeAddedError", entry.Code);
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception text and the code both go into the message instead of
                            // the exception propagating.
                            return Translation.GetTranslatedMessage("DORBEFEN_Aspect_DataCouldNotBeAddedException", e.Message, entry.Code);
                        }
                    }
                    else
                    {
                        IAspect doc = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.Aspect);
                        try
                        {
                            // The load uses OriginalCode, the stored key, and runs before the
                            // rename check, so a missing record reports a load error first.
                            if (doc.GetByKey(entry.OriginalCode) != 0)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Aspect_DataCouldNotBeLoadedError", entry.OriginalCode);
                            }
                            // An entry with OriginalCode "A1" and Code "A2" is rejected here
                            // before any field is written, since the stored key cannot change
                            // through Update.
                            if (entry.Code != entry.OriginalCode)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Aspect_CodeCannotBeChangedError", entry.Code, entry.OriginalCode);
                            }
                            doc.Code = entry.Code;
                            doc.Name = entry.Code;
                            doc.U_Description = entry.Description;
                            doc.U_TimeDependency = entry.TimeDependency;
                            doc.U_ClassCode = entry.ClassCode;
                            doc.U_MeterUnit = entry.MeterUnit;
                            doc.U_MeterUnitName = entry.MeterUnitName;
                            doc.U_OutOfService = entry.OutOfService;
                            doc.U_RandomResult = entry.RandomResult;
                            if (doc.Update() != 0)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_Aspect_DataCouldNotBeUpdatedError", entry.Code);
                            }
                        }
                        catch (Exception e)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Aspect_DataCouldNotBeUpdatedException", e.Message, entry.Code);
                        }

                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces the grid content with the given entries, then locks one column on each loaded
        /// row.
        /// </summary>
        public static void LoadData(Form form, List<AspectEntry> entries)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix mtx = item.Specific as Matrix;
            CommonSetting setting = mtx.CommonSetting;
            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows rows = dt.Rows;
            try
            {
                List<int> codeRows = new List<int>(1);
                // Clearing first drops rows from an earlier load, so the grid holds exactly the
                // given entries.
                rows.Clear();
                foreach (AspectEntry entry in entries)
                {
                    rows.Add(1);
                    int idx = rows.Count - 1;
                    dt.SetValue("RowNo", idx, idx + 1);
                    dt.SetValue("Code", idx, entry.Code);
                    dt.SetValue("Desc", idx, entry.Description);
                    // Writes "LD" for TimeInterval; because the read side treats anything other
                    // than "LI" as TimeInterval, the value round-trips.
                    dt.SetValue("TimeDep", idx, entry.TimeDependency == TimeDependencyType.LifeTimeLimit ? "LI" : "LD");
                    dt.SetValue("ClassCode", idx, entry.ClassCode);
                    dt.SetValue("MeterUnit", idx, entry.MeterUnit);
                    dt.SetValue("MtUnitName", idx, entry.MeterUnitName);
                    dt.SetValue("OutService", idx, entry.OutOfService == YesNoType.Yes ? "Y" : "N");
                    dt.SetValue("RandomRst", idx, entry.RandomResult == YesNoType.Yes ? "Y" : "N");
                    dt.SetValue("OrgCode", idx, entry.OriginalCode);
                    // Stores the 1-based matrix row number, so the entry at idx 0 becomes row 1.
                    // Every loaded entry is added here.
                    codeRows.Add(idx + 1);
                }
                // The matrix is loaded before the editability calls so that the rows they address
                // exist.
                mtx.LoadFromDataSourceEx(false);
                foreach (int codeRow in codeRows)
                {
                    // Makes column index 1 read-only on every loaded row; rows added later through
                    // AddEmptyRow are not covered by this loop.
                    setting.SetCellEditable(codeRow, 1, false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(setting);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Empties the "Delete" table, which is the list that GetDeletedFormData reads.
        /// </summary>
        public static void ClearDeletedData(Form form)
        {
            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Delete");
            DataRows rows = dt.Rows;
            try
            {
                rows.Clear();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
            }
        }
    }
}
