/*
 * Moves inspection method records between the "@DORBEFEN_OIMT" table, the form's "DataMtx" matrix
 * with its "Data" and "Delete" data tables, and method documents. To load, GetDatabaseData reads
 * rows into entries whose OriginalCode equals Code, and LoadData writes them into "Data" and locks
 * one column on each loaded row. To save, GetFormData flushes the matrix and reads the entries
 * back, SaveData adds entries with no OriginalCode and updates the rest, and GetDeletedFormData
 * with DeleteData removes the codes held in "Delete". Save and delete stop at the first failure
 * and return a translated message, or an empty string when nothing failed. The form methods
 * release the COM wrappers they obtain in a finally block.
 */
using System.Collections.Generic;
#region using

using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Method;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.CRM;
using CylaLia.ProcessForce.UI.Precompilation;
using CylaLia.Core.Translations;
using SAPbouiCOM;

#endregion using

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Method
{
    /// <summary>
    /// Holds only static helpers; the constructor is empty and keeps no state.
    /// </summary>
    internal class MethodManager
    {
        #region Methods

        public MethodManager()
        {
        }

        /// <summary>
        /// Returns every stored method with Code, U_Description and U_ClassCode, or an empty list
        /// when the table has no rows.
        /// </summary>
        public static List<MethodEntry> GetDatabaseData()
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIMT";
            queryManager.SetSimpleResultFields(new string[] { "Code", "U_Description", "U_ClassCode" });

            List<MethodEntry> res = new List<MethodEntry>(1);

            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters(""))
            {
                // The early return still runs the using block's dispose, so the recordset is
                // released on the empty path as well.
                int count = recordset.RecordCount;
                if (count == 0)
                    return res;

                for (int i = 0; i < count; i++)
                {
                    MethodEntry entry = new MethodEntry { Code = recordset.Fields.Item("Code").Value,
                                                          Description = recordset.Fields.Item("U_Description").Value,
                                                          ClassCode = recordset.Fields.Item("U_ClassCode").Value
                    };
                    // Copying Code into OriginalCode marks the entry as already stored, which is
                    // how SaveData later chooses an update over an add.
                    entry.OriginalCode = entry.Code;
                    res.Add(entry);
                    // Without advancing, each loop pass would read the same first record again.
                    recordset.MoveNext();
                }
            }

            return res;
        }

        /// <summary>
        /// Reads every row of the "Data" table into entries, including the OrgCode column, so each
        /// entry keeps the code it was loaded with.
        /// </summary>
        public static List<MethodEntry> GetFormData(SAPbouiCOM.Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows rows = dataTable.Rows;

            List<MethodEntry> res = new List<MethodEntry>(1);
            try
            {
                // Pushes edits still held in matrix cells into the data table; without this the
                // rows read below could miss the latest typing.
                matrix.FlushToDataSource();
                int count = rows.Count;

                for (int i = 0; i < count; i++)
                {
                    MethodEntry entry = new MethodEntry { Code = dataTable.GetValue("Code", i),
                                                          Description = dataTable.GetValue("Desc", i),
                                                          ClassCode = dataTable.GetValue("ClassCode", i),
                                                          OriginalCode = dataTable.GetValue("OrgCode", i)
                    };
                    res.Add(entry);
                }
            }
            finally
            {
                // Wrappers are released in the reverse of the order they were obtained, whether or
                // not reading threw.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }

            return res;
        }

        /// <summary>
        /// Adds a blank row unless the table's only row is already blank. With 0 rows a row is
        /// added and gets RowNo 1; with one row whose OrgCode is empty nothing is added and that
        /// row gets RowNo 1 again; with 3 rows a fourth is added with RowNo 4.
        /// </summary>
        public static void AddEmptyRow(SAPbouiCOM.Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows rows = dataTable.Rows;

            try
            {
                matrix.FlushToDataSource();
                int count = rows.Count;
                // A single row with an empty OrgCode was not loaded from the database, so it is
                // reused instead of adding a second blank row.
                if (count == 1 && !(string.IsNullOrEmpty(dataTable.GetValue("OrgCode", count - 1))))
                {
                    rows.Add();
                }
                else if (count != 1)
                    rows.Add();
                // Row indexes in the data table start at 0, while RowNo is shown from 1.
                int i = rows.Count - 1;
                dataTable.SetValue("RowNo", i, i + 1);
                // Reloads the matrix from the data table so the new row and its RowNo appear on
                // the form.
                matrix.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Reads the "Delete" table into entries that carry only Code; Description, ClassCode and
        /// OriginalCode stay unset.
        /// </summary>
        public static List<MethodEntry> GetDeletedFormData(SAPbouiCOM.Form form)
        {
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("Delete");
            DataRows rows = dataTable.Rows;

            List<MethodEntry> res = new List<MethodEntry>(1);
            try
            {
                int count = rows.Count;

                for (int i = 0; i < count; i++)
                {
                    MethodEntry entry = new MethodEntry { Code = dataTable.GetValue("Code", i) };
                    res.Add(entry);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }

            return res;
        }

        /// <summary>
        /// Loads each entry by its code and deletes it, skipping blank codes. On the first load or
        /// delete that returns nonzero it returns that message, and entries already deleted earlier
        /// in the list stay deleted. An empty list returns "".
        /// </summary>
        public static string DeleteData(List<MethodEntry> entries)
        {
            foreach (MethodEntry entry in entries)
            {
                if (string.IsNullOrEmpty(entry.Code))
                    continue;
                IMethod doc = UdoFactoryClass.CreateDocument("", ObjectTypes.MethodObject);

                // A nonzero return from GetByKey means the record could not be loaded, so nothing
                // is deleted for this entry.
                if (doc.GetByKey(entry.Code) != 0)
                {
                    return Translation.GetTranslatedMessage("DORBEFEN_Method_DataCouldNotBeLoadedError", entry.Code);
                }
                else
                {
                    if (doc.Delete() != 0)
                        return Translation.GetTranslatedMessage("DORBEFEN_Method_DataCouldNotBeDeletedError", entry.Code);
                }
            }

            return "";
        }

        /// <summary>
        /// Adds or updates each entry and returns at the first failure, so entries before it are
        /// already saved and later ones are not tried.
        /// </summary>
        public static string SaveData(List<MethodEntry> entries)
        {
            foreach (MethodEntry entry in entries)
            {
                // Rows with no Code, such as a blank row from AddEmptyRow that was never filled
                // in, are skipped instead of being saved.
                if (string.IsNullOrEmpty(entry.Code))
                    continue;
                // An empty OriginalCode means the row did not come from the database, so a new
                // record is added.
                if (string.IsNullOrEmpty(entry.OriginalCode))
                {
                    // Adding new one
                    IMethod doc = UdoFactoryClass.CreateDocument("", ObjectTypes.MethodObject);

                    try
                    {
                        doc.Code = entry.Code;
                        // Name receives the same value as Code; the entry has no separate name
                        // field.
                        doc.Name = entry.Code;
                        doc.U_Description = entry.Description;
                        doc.U_ClassCode = entry.ClassCode;

                        if (doc.Add() != 0)
                            return Translation.GetTranslatedMessage("DORBEFEN_Method_DataCouldNotBeAddedError", entry.Code);
                    }
                    catch (System.Exception ex)
                    {
                        // The exception text and the code are both passed into the translated
                        // message, and the loop ends here.
                        return Translation.GetTranslatedMessage("DORBEFEN_Method_DataCouldNotBeAddedException", ex.Message, entry.Code);
                    }
                }
                else
                {
                    // Updating existing one
                    IMethod doc = UdoFactoryClass.CreateDocument("", ObjectTypes.MethodObject);

                    try
                    {
                        // The record is loaded by its stored code, so an entry whose record has
                        // gone fails here before any field is changed.
                        if (doc.GetByKey(entry.OriginalCode) != 0)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Method_DataCouldNotBeLoadedError", entry.OriginalCode);
                        }

                        // Renaming is refused. An entry loaded as "M1" and edited to "M2" returns
                        // this error and nothing is updated.
                        if ((entry.Code != entry.OriginalCode))
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Method_CodeCannotBeChangedError", entry.Code, entry.OriginalCode);
                        }

                        doc.Code = entry.Code;
                        doc.Name = entry.Code;
                        doc.U_Description = entry.Description;
                        doc.U_ClassCode = entry.ClassCode;

                        // Description and class code are the fields that can change; Code and Name
                        // are written back with the same value.
                        if (doc.Update() != 0)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Method_DataCouldNotBeUpdatedError", entry.Code);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        return Translation.GetTranslatedMessage("DORBEFEN_Method_DataCouldNotBeUpdatedException", ex.Message, entry.Code);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Replaces the contents of "Data" with the given entries, numbering RowNo from 1, then
        /// shows them in the matrix. The cell at column index 1 is made read-only on every row
        /// written here, so with 3 entries matrix rows 1, 2 and 3 are locked.
        /// </summary>
        public static void LoadData(SAPbouiCOM.Form form, List<MethodEntry> entries)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            Matrix matrix = item.Specific as Matrix;
            CommonSetting commonSetting = matrix.CommonSetting;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows rows = dataTable.Rows;

            try
            {
                List<int> uneditableRows = new List<int>(1);
                // Clearing first means rows already in the table, saved or not, are dropped rather
                // than merged with the new entries.
                rows.Clear();
                foreach (MethodEntry entry in entries)
                {
                    rows.Add();
                    int i = rows.Count - 1;
                    dataTable.SetValue("RowNo", i, i + 1);
                    dataTable.SetValue("Code", i, entry.Code);
                    dataTable.SetValue("Desc", i, entry.Description);
                    dataTable.SetValue("ClassCode", i, entry.ClassCode);
                    dataTable.SetValue("OrgCode", i, entry.OriginalCode);
                    // i + 1 is stored because matrix rows are numbered from 1 while data table
                    // rows start at 0.
                    uneditableRows.Add(i + 1);
                }
                matrix.LoadFromDataSourceEx();

                // Editability is set only after LoadFromDataSourceEx, once the matrix holds the
                // rows being changed.
                foreach (int row in uneditableRows)
                {
                    commonSetting.SetCellEditable(row, 1, false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Empties the "Delete" table, so a later GetDeletedFormData returns an empty list.
        /// </summary>
        public static void ClearDeletedData(SAPbouiCOM.Form form)
        {
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTable = dataTables.Item("Delete");
            DataRows rows = dataTable.Rows;

            try
            {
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
        #endregion Methods
    }
}
