/*
 * Moves class records between the "@DORBEFEN_OCLS" user table, a form matrix backed by the "Data"
 * data table, and IClass documents. GetDatabaseData reads the stored rows, LoadData writes them
 * into the table and matrix, and GetFormData reads the edited rows back after flushing the matrix.
 * SaveData and DeleteData then write those entries through IClass documents, returning an empty
 * string on success or the first translated error. OriginalCode marks an entry as already stored:
 * when it is empty the entry is added, otherwise it is updated. Rows marked for removal come from
 * a separate "Delete" data table, which ClearDeletedData empties.
 */
using System.Collections.Generic;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CommonMasterData.Class;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class
{
    internal class ClassManager
    {
        #region Data

        /// <summary>
        /// Queries the four listed columns of the user table and returns an empty list when there
        /// are no records. Each entry's OriginalCode is copied from Code, so SaveData treats every
        /// loaded entry as an existing record to update rather than add.
        /// </summary>
        public static List<ClassEntry> GetDatabaseData()
        {
            QueryManager qm = new QueryManager();

            qm.SimpleTableName = "@DORBEFEN_OCLS";

            qm.SetSimpleResultFields("Code", "U_Description", "U_Entity", "U_OutOfService");

            List<ClassEntry> result = new List<ClassEntry>(1);

            using (CTRecordset rs = qm.ExecuteSimpleParameters(""))
            {
                // The loop runs exactly RecordCount times and moves the cursor by hand.
                int c = rs.RecordCount;

                if (c == 0)
                    return result;

                for (int i = 0; i < c; ++i)
                {
                    ClassEntry ci = new ClassEntry();

                    ci.Code = rs.Fields.Item("Code").Value;
                    ci.Description = rs.Fields.Item("U_Description").Value;
                    ci.Entity = rs.Fields.Item("U_Entity").Value;
                    ci.OutOfService = rs.Fields.Item("U_OutOfService").Value;

                    // Setting OriginalCode equal to Code is what later lets SaveData tell stored
                    // rows from rows typed in on the form.
                    ci.OriginalCode = ci.Code;

                    result.Add(ci);

                    // Without MoveNext every iteration would read the first record again.
                    rs.MoveNext();
                }

                return result;
            }
        }

        /// <summary>
        /// Builds one ClassEntry per row of the "Data" table, including rows whose Code is still
        /// empty, such as the blank row from AddEmptyRow. SaveData skips those rows. The COM
        /// objects taken here are released in the finally block even if reading fails.
        /// </summary>
        public static List<ClassEntry> GetFormData(SAPbouiCOM.Form form)
        {
            IItems items = form.Items;
            IItem item = items.Item("DataMtx");
            Matrix mtx = item.Specific as Matrix;

            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows rows = dt.Rows;

            List<ClassEntry> result = new List<ClassEntry>(1);

            try
            {
                // Flushing first copies edits typed into the matrix into the data table. Without
                // it, the values from the last load would be returned.
                mtx.FlushToDataSource();

                int c = rows.Count;

                for (int i = 0; i < c; ++i)
                {
                    ClassEntry ci = new ClassEntry();

                    ci.Code = dt.GetValue("Code", i);
                    ci.Description = dt.GetValue("Desc", i);
                    ci.Entity = dt.GetValue("Entity", i);
                    ci.OutOfService = dt.GetValue("OutService", i);
                    ci.OriginalCode = dt.GetValue("OrgCode", i);

                    result.Add(ci);
                }

                return result;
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
        /// Appends or reuses a blank row, fills in its defaults and redraws the matrix.
        /// </summary>
        public static void AddEmptyRow(SAPbouiCOM.Form form)
        {
            IItems items = form.Items;
            IItem item = items.Item("DataMtx");
            Matrix mtx = item.Specific as Matrix;

            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows rows = dt.Rows;

            try
            {
                // Edits are flushed before the table is changed and reloaded, so text typed but
                // not yet flushed survives the LoadFromDataSourceEx call below.
                mtx.FlushToDataSource();

                int c = rows.Count;

                // A lone row with no original code is the blank row and gets reused instead of a
                // second one being added. With zero rows, or two or more, a row is added.
                if (c == 1 && !string.IsNullOrEmpty(dt.GetValue("OrgCode", c - 1)))
                    rows.Add(1);
                else if (c != 1)
                    rows.Add(1);

                // This is the index of the row being prepared. With one blank row nothing is added
                // and n is 0. With one stored row, a row is added, the count becomes 2 and n is 1.
                int n = rows.Count - 1;

                // RowNo is 1-based, so the row at index 1 shows 2.
                dt.SetValue("RowNo", n, n + 1);
                // A new row starts with these fixed Entity and OutService values. Its Code and
                // OrgCode stay empty, which makes SaveData add it.
                dt.SetValue("Entity", n, "MI");
                dt.SetValue("OutService", n, "N");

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
        /// Only Code is filled in for each entry, since DeleteData needs nothing else. The matrix
        /// is not flushed because this table is not bound to it.
        /// </summary>
        public static List<ClassEntry> GetDeletedFormData(SAPbouiCOM.Form form)
        {
            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Delete");
            DataRows rows = dt.Rows;

            List<ClassEntry> result = new List<ClassEntry>(1);

            try
            {
                int c = rows.Count;

                for (int i = 0; i < c; ++i)
                {
                    ClassEntry ci = new ClassEntry();

                    ci.Code = dt.GetValue("Code", i);

                    result.Add(ci);
                }

                return result;
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
            }
        }

        #endregion Data

        #region DI

        /// <summary>
        /// Each entry with a non-empty Code gets a fresh IClass, which is loaded by key and then
        /// deleted. The method stops at the first load or delete failure and returns its translated
        /// message. Deletions done before that point stay done. An empty string means every entry
        /// was handled.
        /// </summary>
        public static string DeleteData(List<ClassEntry> entries)
        {
            foreach (ClassEntry ci in entries)
            {
                if (!string.IsNullOrEmpty(ci.Code))
                {
                    IClass dc = UdoFactoryClass.CreateDocument("", ObjectTypes.Class);

                    if (dc.GetByKey(ci.Code) != 0)
                        return Translation.GetTranslatedMessage("DORBEFEN_Class_DataCouldNotBeLoadedError", ci.Code);

                    if (dc.Delete() != 0)
                        return Translation.GetTranslatedMessage("DORBEFEN_Class_DataCouldNotBeDeletedError", ci.Code);
                }
            }

            return "";
        }

        /// <summary>
        /// Walks the entries in order and returns on the first failure, whether a nonzero result or
        /// an exception. Entries already written stay written. Entries with an empty Code are
        /// skipped, so blank rows never reach the database. An empty string means every entry was
        /// handled.
        /// </summary>
        public static string SaveData(List<ClassEntry> entries)
        {
            foreach (ClassEntry ci in entries)
            {
                if (!string.IsNullOrEmpty(ci.Code))
                {
                    // An empty OriginalCode means the row was not loaded from the database, so the
                    // entry is added as a new record.
                    if (string.IsNullOrEmpty(ci.OriginalCode))
                    {
                        IClass dc = UdoFactoryClass.CreateDocument("", ObjectTypes.Class);

                        try
                        {
                            dc.Code = ci.Code;
                            // Name is given the same value as Code.
                            dc.Name = ci.Code;
                            dc.U_Description = ci.Description;
                            dc.U_Entity = ci.Entity;
                            dc.U_OutOfService = ci.OutOfService;

                            if (dc.Add() != 0)
                                return Translation.GetTranslatedMessage("DORBEFEN_Class_DataCouldNotBeAddedError", ci.Code);
                        }
                        catch (System.Exception e)
                        {
                            // The exception text and the code are both passed into the translated
                            // message.
                            return Translation.GetTranslatedMessage("DORBEFEN_Class_DataCouldNotBeAddedException", e.Message, ci.Code);
                        }
                    }
                    else
                    {
                        IClass dc = UdoFactoryClass.CreateDocument("", ObjectTypes.Class);

                        try
                        {
                            // The stored record is looked up by its original key, so a failed
                            // lookup reports OriginalCode rather than the edited Code.
                            if (dc.GetByKey(ci.OriginalCode) != 0)
                                return Translation.GetTranslatedMessage("DORBEFEN_Class_DataCouldNotBeLoadedError", ci.OriginalCode);

                            // Renaming a stored record is refused. LoadData also locks column 1 of
                            // every loaded row.
                            if (ci.Code != ci.OriginalCode)
                                return Translation.GetTranslatedMessage("DORBEFEN_Class_CodeCannotBeChangedError", ci.Code, ci.OriginalCode);

                            dc.Code = ci.Code;
                            dc.Name = ci.Code;
                            dc.U_Description = ci.Description;
                            dc.U_Entity = ci.Entity;
                            dc.U_OutOfService = ci.OutOfService;

                            if (dc.Update() != 0)
                                return Translation.GetTranslatedMessage("DORBEFEN_Class_DataCouldNotBeUpdatedError", ci.Code);
                        }
                        catch (System.Exception e)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Class_DataCouldNotBeUpdatedException", e.Message, ci.Code);
                        }
                    }
                }
            }

            return "";
        }

        #endregion DI

        #region UI

        /// <summary>
        /// Replaces every row of the "Data" table with the given entries, redraws the matrix and
        /// then locks column 1 on each loaded row. Matrix rows are 1-based while table rows are
        /// 0-based, so three entries fill table rows 0 to 2 and lock matrix rows 1, 2 and 3.
        /// </summary>
        public static void LoadData(SAPbouiCOM.Form form, List<ClassEntry> entries)
        {
            IItems items = form.Items;
            IItem item = items.Item("DataMtx");
            Matrix mtx = item.Specific as Matrix;
            CommonSetting cs = mtx.CommonSetting;

            DataSource ds = form.DataSources;
            DataTables dts = ds.DataTables;
            DataTable dt = dts.Item("Data");
            DataRows rows = dt.Rows;

            try
            {
                List<int> cr = new List<int>(1);

                // Clearing first keeps old rows from staying beneath the new ones.
                rows.Clear();

                foreach (ClassEntry ci in entries)
                {
                    rows.Add(1);

                    int i = rows.Count - 1;

                    dt.SetValue("RowNo", i, i + 1);
                    dt.SetValue("Code", i, ci.Code);
                    dt.SetValue("Desc", i, ci.Description);
                    dt.SetValue("Entity", i, ci.Entity);
                    dt.SetValue("OutService", i, ci.OutOfService);
                    dt.SetValue("OrgCode", i, ci.OriginalCode);

                    cr.Add(i + 1);
                }

                // Loading happens before the cells are locked, so the matrix rows named in cr
                // exist when SetCellEditable runs.
                mtx.LoadFromDataSourceEx(false);

                foreach (int row in cr)
                {
                    cs.SetCellEditable(row, 1, false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dts);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(cs);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Empties the "Delete" data table, so GetDeletedFormData returns an empty list until rows
        /// are marked again.
        /// </summary>
        public static void ClearDeletedData(SAPbouiCOM.Form form)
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

        #endregion UI
    }
}
