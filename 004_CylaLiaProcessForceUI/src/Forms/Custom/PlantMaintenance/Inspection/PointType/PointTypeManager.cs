/*
 * Moves point-type records between the "@DORBEFEN_OIPT" table, the point-type UDO and the form's
 * "DataMtx" matrix with its "Data" and "Delete" data tables. GetDatabaseData reads every stored
 * record, LoadData shows them in the matrix, GetFormData reads the edited rows back, and SaveData
 * adds or updates them through the UDO. GetDeletedFormData, DeleteData and ClearDeletedData handle
 * the codes collected in the "Delete" table. OriginalCode ties these together: it is empty for a
 * row typed on the form and holds the stored key for a row loaded from the database. Each form
 * method releases the COM objects it fetched in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.PointType;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using SAPbouiItems = SAPbouiCOM.Items;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType
{
    /// <summary>
    /// Stateless static helpers; every call fetches its own form objects, so calls share nothing
    /// but the form's data tables.
    /// </summary>
    class PointTypeManager
    {
        /// <summary>
        /// Reads every record with an empty parameter string and returns an empty list when there
        /// are none. OriginalCode is set equal to Code, so SaveData treats these rows as existing
        /// records to update, not as new ones to add.
        /// </summary>
        public static List<PointTypeEntry> GetDatabaseData()
        {
            QueryManager oQry = new QueryManager();
            oQry.SimpleTableName = "@DORBEFEN_OIPT";

            oQry.SetSimpleResultFields("Code", "U_Description", "U_ClassCode");

            List<PointTypeEntry> retVal = new List<PointTypeEntry>(1);

            // The using block disposes the recordset on every exit, including the early return for
            // zero records.
            using (CTRecordset rs = oQry.ExecuteSimpleParameters(""))
            {
                int cnt = rs.RecordCount;

                if (cnt == 0)
                {
                    return retVal;
                }
                // The loop trusts RecordCount and reads the current record's fields before
                // MoveNext advances the cursor.
                for (int i = 0; i < cnt; i++)
                {
                    PointTypeEntry entity = new PointTypeEntry();

                    entity.Code = rs.Fields.Item("Code").Value;
                    entity.Description = rs.Fields.Item("U_Description").Value;
                    entity.ClassCode = rs.Fields.Item("U_ClassCode").Value;
                    entity.OriginalCode = entity.Code;
                    retVal.Add(entity);
                    rs.MoveNext();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns one entry per row of the "Data" table, blank rows included; SaveData later skips
        /// rows whose Code is empty.
        /// </summary>
        public static List<PointTypeEntry> GetFormData(SAPbouiCOM.Form form)
        {
            SAPbouiItems items;
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix mtx;
            DataSource sources;
            DataTables tables;
            DataTable table;
            DataRows rows;
            List<PointTypeEntry> retVal = new List<PointTypeEntry>(1);

            items = form.Items;
            item = items.Item("DataMtx");
            mtx = item.Specific as SAPbouiCOM.Matrix;

            sources = form.DataSources;
            tables = sources.DataTables;
            table = tables.Item("Data");
            rows = table.Rows;

            try
            {
                // Flushes the matrix first, so values still sitting in matrix cells reach the
                // table before they are read.
                mtx.FlushToDataSource();
                int cnt = rows.Count;

                for (int i = 0; i < cnt; i++)
                {
                    PointTypeEntry entry = new PointTypeEntry();
                    entry.Code = table.GetValue("Code", i);
                    entry.Description = table.GetValue("Desc", i);
                    entry.ClassCode = table.GetValue("ClassCode", i);
                    entry.OriginalCode = table.GetValue("OrgCode", i);
                    retVal.Add(entry);
                }
                return retVal;
            }
            finally
            {
                // Releases run after the return value is built, in reverse order of how the
                // objects were fetched.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(sources);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Appends a row for a new entry and numbers it. A single row counts as filled only when
        /// its OrgCode is set. A lone blank row is reused: it stays at index 0 and gets RowNo 1.
        /// With 0 or with 3 rows, a row is added; the 3-row case gives index 3 and RowNo 4.
        /// </summary>
        public static void AddEmptyRow(SAPbouiCOM.Form form)
        {
            SAPbouiItems items;
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix mtx;
            DataSource sources;
            DataTables tables;
            DataTable table;
            DataRows rows;

            items = form.Items;
            item = items.Item("DataMtx");
            mtx = item.Specific as SAPbouiCOM.Matrix;

            sources = form.DataSources;
            tables = sources.DataTables;
            table = tables.Item("Data");
            rows = table.Rows;

            try
            {
                // Flushes first so the OrgCode check and the row count see what is currently in
                // the matrix.
                mtx.FlushToDataSource();
                int cnt = rows.Count;

                // check first if row is filled if yes add another one otherwise position of add could be incorrect
                // if there is only one add row then there should be no check becouse there may be nothing yet

                if ((cnt == 1) && (!String.IsNullOrEmpty((String)table.GetValue("OrgCode", cnt - 1))))
                {
                    rows.Add();
                }
                else
                {
                    if (cnt != 1)
                    {
                        rows.Add();
                    }
                }
                // cnt now indexes the last row; RowNo is stored one-based.
                cnt = rows.Count - 1;
                table.SetValue("RowNo", (cnt), cnt + 1);
                // Redraws the matrix from the table so the new row appears.
                mtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(sources);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Reads only the Code column of the "Delete" table. The other fields stay at their
        /// defaults, which is all DeleteData needs.
        /// </summary>
        public static List<PointTypeEntry> GetDeletedFormData(SAPbouiCOM.Form form)
        {
            DataSource sources;
            DataTables tables;
            DataTable table;
            DataRows rows;
            List<PointTypeEntry> retVal = new List<PointTypeEntry>(1);

            sources = form.DataSources;
            tables = sources.DataTables;
            table = tables.Item("Delete");
            rows = table.Rows;

            try
            {
                int cnt = rows.Count;
                for (int i = 0; i < cnt; i++)
                {
                    PointTypeEntry entry = new PointTypeEntry();
                    entry.Code = table.GetValue("Code", i);
                    retVal.Add(entry);
                }
                return retVal;
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(sources);
            }
        }

        /// <summary>
        /// Loads each non-empty code into a fresh UDO and deletes it. It stops at the first load or
        /// delete failure and returns that translated message. An empty string means every entry
        /// was handled. Deletions done before a failure stay done, and exceptions from the UDO are
        /// not caught here.
        /// </summary>
        public static String DeleteData(List<PointTypeEntry> entries)
        {
            String retVal = "";
            foreach (PointTypeEntry entry in entries)
            {
                if (!String.IsNullOrEmpty(entry.Code))
                {
                    IPointType iPointType = UdoFactoryClass.CreateDocument("", ObjectTypes.otPointType);

                    if (iPointType.GetByKey(entry.Code) != 0)
                    {
                        retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_DataCouldNotBeLoadedError", entry.Code);
                        break;
                    }
                    else
                    {
                        if (iPointType.Delete() != 0)
                        {
                            retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_DataCouldNotBeDeletedError", entry.Code);
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Writes each entry with a non-empty Code. An empty OriginalCode means Add; otherwise the
        /// record is loaded by OriginalCode and updated. It stops at the first failure or exception
        /// and returns its translated message, while earlier entries stay saved. An empty string
        /// means success. Example: Code "A" with OriginalCode "" is added; Code "B" with
        /// OriginalCode "A" fails with CodeCannotBeChanged.
        /// </summary>
        public static String SaveData(List<PointTypeEntry> entries)
        {
            String retVal = "";

            foreach (PointTypeEntry entry in entries)
            {
                if (!String.IsNullOrEmpty(entry.Code))
                {
                    if (String.IsNullOrEmpty(entry.OriginalCode))
                    {
                        IPointType iPointType = UdoFactoryClass.CreateDocument("", ObjectTypes.otPointType);
                        try
                        {
                            iPointType.Code = entry.Code;
                            // Name is kept equal to Code on both add and update.
                            iPointType.Name = entry.Code;
                            iPointType.U_Description = entry.Description;
                            iPointType.U_ClassCode = entry.ClassCode;

                            if (iPointType.Add() != 0)
                            {
                                retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_DataCouldNotBeAddedError", entry.Code);
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception text and the code are both passed into the message, so
                            // the caller sees the UDO's reason.
                            retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_DataCouldNotBeAddedException", e.Message, entry.Code);
                            break;
                        }
                    }
                    else
                    {
                        IPointType iPointType = UdoFactoryClass.CreateDocument("", ObjectTypes.otPointType);
                        try
                        {
                            // The record is looked up by OriginalCode, the key it was loaded
                            // under, not by whatever is now in Code.
                            if (iPointType.GetByKey(entry.OriginalCode) != 0)
                            {
                                retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_DataCouldNotBeLoadedError", entry.OriginalCode);
                                break;
                            }
                            else
                            {
                                // A key change is refused rather than written, since the record
                                // was loaded under OriginalCode. LoadData also locks column 1 for
                                // loaded rows.
                                if (entry.Code != entry.OriginalCode)
                                {
                                    retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_CodeCannotBeChangedError", entry.Code, entry.OriginalCode);
                                    break;
                                }
                                iPointType.Code = entry.Code;
                                iPointType.Name = entry.Code;
                                iPointType.U_Description = entry.Description;
                                iPointType.U_ClassCode = entry.ClassCode;

                                if (iPointType.Update() != 0)
                                {
                                    retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_DataCouldNotBeUpdatedError", entry.Code);
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            retVal = Translation.GetTranslatedMessage("DORBEFEN_PointType_DataCouldNotBeUpdatedException", e.Message, entry.Code);
                            break;
                        }
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// Replaces the "Data" table contents with the entries, one row each, with RowNo numbered
        /// from 1. Every row loaded here then has matrix column 1 set to read-only.
        /// </summary>
        public static void LoadData(SAPbouiCOM.Form form, List<PointTypeEntry> entries)
        {
            SAPbouiItems items;
            SAPbouiCOM.Item item;
            SAPbouiCOM.Matrix mtx;
            CommonSetting comnSet;
            DataSource sources;
            DataTables tables;
            DataTable table;
            DataRows rows;

            items = form.Items;
            item = items.Item("DataMtx");
            mtx = item.Specific as SAPbouiCOM.Matrix;

            comnSet = mtx.CommonSetting;

            sources = form.DataSources;
            tables = sources.DataTables;
            table = tables.Item("Data");
            rows = table.Rows;

            try
            {
                List<int> readonlyRows = new List<int>(1);
                // Clearing first means repeated loads do not append to earlier rows.
                rows.Clear();
                foreach (PointTypeEntry entry in entries)
                {
                    rows.Add();
                    int cnt = rows.Count - 1;
                    table.SetValue("RowNo", (cnt), (cnt + 1));
                    table.SetValue("Code", cnt, entry.Code);
                    table.SetValue("Desc", cnt, entry.Description);
                    table.SetValue("ClassCode", cnt, entry.ClassCode);
                    table.SetValue("OrgCode", cnt, entry.OriginalCode);
                    // Stores cnt + 1 because the matrix rows passed to SetCellEditable are
                    // one-based while table rows are zero-based; table row 0 is matrix row 1.
                    readonlyRows.Add(cnt + 1);
                }
                // Cells are locked only after this load, once the matrix holds the rows.
                mtx.LoadFromDataSourceEx(false);
                foreach (int ro in readonlyRows)
                {
                    comnSet.SetCellEditable(ro, 1, false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(sources);
                Memory.ReleaseComObject(comnSet);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }

        }
        /// <summary>
        /// Empties the "Delete" table, so a following GetDeletedFormData returns an empty list.
        /// </summary>
        public static void ClearDeletedData(SAPbouiCOM.Form form)
        {
            DataSource sources;
            DataTables tables;
            DataTable table;
            DataRows rows;

            sources = form.DataSources;
            tables = sources.DataTables;
            table = tables.Item("Delete");
            rows = table.Rows;

            try
            {
                rows.Clear();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(table);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(sources);
            }
        }
    }
}
