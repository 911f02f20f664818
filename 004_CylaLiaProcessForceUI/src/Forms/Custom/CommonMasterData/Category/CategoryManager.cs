/*
 * Moves category records between the user table @DORBEFEN_OCTG, the form's matrix DataMtx and its
 * backing DataTable "Data", and writes them back as add, update or delete through category UDO
 * documents. GetDatabaseData and LoadData fill the matrix, GetFormData reads the user's edits
 * back, and SaveData and DeleteData write them out. The value that links these steps is
 * OriginalCode, which is kept in the hidden OrgCode column. It holds the stored key for rows that
 * came from the database and is empty for rows added on the form, so SaveData can choose between
 * Add and Update. Codes marked for deletion are kept in a second DataTable, "Delete", and a write
 * error comes back as a translated message string, with an empty string meaning success.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CommonMasterData.Category;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Category
{
    class CategoryManager
    {
        [PostSharp.Patterns.Diagnostics.Log(AttributeExclude = true)]
        public CategoryManager()
        {
        }

        /// <summary>
        /// Reads every row of the table through a simple query and turns each one into a
        /// CategoryEntry.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static List<CategoryEntry> GetDatabaseData()
        {
            var manager = new QueryManager();
            manager.SimpleTableName = "@DORBEFEN_OCTG";
            manager.SetSimpleResultFields(new string[]
            {
                "Code",
                "U_Description",
                "U_Entity",
                "U_ClassCode",
                "U_OutOfService"
            });

            var entries = new List<CategoryEntry>(1);

            // The recordset is disposed when the block ends, including on the early return.
            using (var recordset = manager.ExecuteSimpleParameters(""))
            {
                // With zero records the empty list is returned at once; the loop below would give
                // the same result.
                int recordCount = recordset.RecordCount;
                if (recordCount == 0)
                    return entries;
                for (int i = 0; i < recordCount; i++)
                {
                    var entry = new CategoryEntry
                    {
                        Code = recordset.Fields.Item("Code").Value,
                        Description = recordset.Fields.Item("U_Description").Value,
                        Entity = recordset.Fields.Item("U_Entity").Value,
                        ClassCode = recordset.Fields.Item("U_ClassCode").Value,
                        OutOfService = recordset.Fields.Item("U_OutOfService").Value
                    };
                    // Copying Code into OriginalCode marks the row as already stored, so a later
                    // SaveData updates it instead of adding it and can detect a changed key.
                    entry.OriginalCode = entry.Code;
                    entries.Add(entry);
                    // The recordset is read from its current position, so without MoveNext every
                    // entry would repeat the first record.
                    recordset.MoveNext();
                }
            }
            return entries;
        }

        /// <summary>
        /// Builds one CategoryEntry per row of the "Data" DataTable, including OrgCode, so SaveData
        /// can tell new rows from edited ones.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static List<CategoryEntry> GetFormData(SAPbouiCOM.Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            var matrix = item.Specific as Matrix;
            var dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows rows = dataTable.Rows;
            var entries = new List<CategoryEntry>(1);
            try
            {
                // Copies the user's edits in the matrix into the DataTable first; without this,
                // the values read below would be the ones last loaded and not the ones typed.
                matrix.FlushToDataSource();
                var rowCount = rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    var entry = new CategoryEntry
                    {
                        Code = dataTable.GetValue("Code", i),
                        Description = dataTable.GetValue("Desc", i),
                        Entity = dataTable.GetValue("Entity", i),
                        ClassCode = dataTable.GetValue("ClassCode", i),
                        OutOfService = dataTable.GetValue("OutService", i),
                        OriginalCode = dataTable.GetValue("OrgCode", i)
                    };
                    entries.Add(entry);
                }
            }
            finally
            {
                // The COM wrappers are released in the reverse order of how they were obtained,
                // and the finally block releases them even if reading a row throws.
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }

            return entries;
        }

        /// <summary>
        /// Puts a blank row at the end of the matrix with default Entity and OutService values and
        /// a 1-based RowNo.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static void AddEmptyRow(SAPbouiCOM.Form form)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            var matrix = item.Specific as Matrix;
            var dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows rows = dataTable.Rows;
            try
            {
                matrix.FlushToDataSource();
                var rowCount = rows.Count;
                // A single row with an empty OrgCode and an empty Code is treated as the blank
                // placeholder row and is reused rather than adding another. With 0 rows, rowCount != 1 is already
                // true, so GetValue is never called with index -1.
                if (rowCount != 1 || !string.IsNullOrEmpty(dataTable.GetValue("OrgCode", rowCount - 1)) || !string.IsNullOrEmpty(dataTable.GetValue("Code", rowCount - 1)))
                {
                    // For example, with 3 rows, or with 1 row whose Code is filled, a row is
                    // added, so index becomes 3 and RowNo becomes 4; with only a blank placeholder
                    // row, nothing is added and row 0 is filled again with RowNo 1.
                    rows.Add();
                }
                // A new row has an empty OrgCode, so SaveData will treat it as a record to add.
                int index = rows.Count - 1;
                dataTable.SetValue("RowNo", index, index + 1);
                dataTable.SetValue("Entity", index, "MI");
                dataTable.SetValue("OutService", index, "N");
                // Reloads the matrix from the DataTable so the new row and its defaults show on
                // the form.
                matrix.LoadFromDataSourceEx();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Returns the codes held in the "Delete" DataTable, with only Code set on each entry.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static List<CategoryEntry> GetDeletedFormData(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Delete");
            DataRows rows = dataTable.Rows;
            var entries = new List<CategoryEntry>(1);
            try
            {
                var rowCount = rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    var entry = new CategoryEntry
                    {
                        Code = dataTable.GetValue("Code", i)
                    };
                    entries.Add(entry);
                }
                return entries;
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
        /// Loads and deletes the UDO record of each entry in list order and stops at the first
        /// failure, returning its translated message; records deleted before that point stay
        /// deleted.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static string DeleteData(List<CategoryEntry> entries)
        {
            foreach (CategoryEntry entry in entries)
            {
                // Entries with an empty code are skipped and do not count as errors.
                if (string.IsNullOrEmpty(entry.Code))
                    continue;

                ICategory category = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OCTG);
                // A non-zero result from GetByKey is taken as failure, as with Delete below.
                if (category.GetByKey(entry.Code) != 0)
                {
                    return Translation.GetTranslatedMessage("DORBEFEN_Category_DataCouldNotBeLoadedError", entry.Code);
                }
                int res = category.Delete();
                if (res != 0)
                {
                    return Translation.GetTranslatedMessage("DORBEFEN_Category_DataCouldNotBeDeletedError", entry.Code);
                }
            }
            // An empty string means every entry was either deleted or skipped.
            return "";
        }

        /// <summary>
        /// Writes each entry to the category UDO in list order and returns at the first failure;
        /// entries already written before it are not rolled back.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static string SaveData(List<CategoryEntry> entries)
        {
            foreach (CategoryEntry entry in entries)
            {
                // Rows with an empty Code, such as the blank placeholder from AddEmptyRow, are
                // skipped.
                if (string.IsNullOrEmpty(entry.Code))
                    continue;
                // An empty OriginalCode means the row was never stored, so the record is added;
                // otherwise the stored record is loaded by its original key and updated.
                if (string.IsNullOrEmpty(entry.OriginalCode))
                {
                    ICategory category = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OCTG);
                    try
                    {
                        category.Code = entry.Code;
                        // Name is given the same value as Code.
                        category.Name = entry.Code;
                        category.U_Description = entry.Description;
                        category.U_Entity = entry.Entity;
                        category.U_ClassCode = entry.ClassCode;
                        category.U_OutOfService = entry.OutOfService;
                        int res = category.Add();
                        if (res != 0)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Category_DataCouldNotBeAddedError", entry.Code);
                        }
                    }catch(System.Exception exc)
                    {
                        return Translation.GetTranslatedMessage("DORBEFEN_Category_DataCouldNotBeAddedException", exc.Message, entry.Code);
                    }
                }
                else
                {
                    ICategory category = UdoFactoryClass.CreateDocument(ObjectTypes.DORBEFEN_OCTG);
                    try
                    {
                        if (category.GetByKey(entry.OriginalCode) != 0)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Category_DataCouldNotBeLoadedError", entry.OriginalCode);
                        }
                        // The key of a stored record cannot change: if Code = "B" and OriginalCode
                        // = "A", an error naming both is returned and the record is not updated.
                        if (entry.Code != entry.OriginalCode)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Category_CodeCannotBeChangedError",entry.Code, entry.OriginalCode);
                        }
                        category.Code = entry.Code;
                        category.Name = entry.Code;
                        category.U_Description = entry.Description;
                        category.U_Entity = entry.Entity;
                        category.U_ClassCode = entry.ClassCode;
                        category.U_OutOfService = entry.OutOfService;
                        int res = category.Update();
                        if (res != 0)
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_Category_DataCouldNotBeUpdatedError", entry.Code);
                        }
                    }
                    catch (System.Exception exc)
                    {
                        return Translation.GetTranslatedMessage("DORBEFEN_Category_DataCouldNotBeUpdatedException", exc.Message, entry.Code);
                    }
                }
            }
            // An empty string means every entry was either saved or skipped.
            return "";
        }

        /// <summary>
        /// Replaces every row of the "Data" DataTable with the given entries, shows them in the
        /// matrix, and makes column 1 read-only for each row that was loaded.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static void LoadData(SAPbouiCOM.Form form, List<CategoryEntry> entries)
        {
            Items items = form.Items;
            Item item = items.Item("DataMtx");
            var matrix = item.Specific as Matrix;
            CommonSetting commonSetting = matrix.CommonSetting;
            var dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
            DataTable dataTable = dataTables.Item("Data");
            DataRows rows = dataTable.Rows;
            try
            {
                // Holds the 1-based matrix row numbers of the loaded rows, collected while filling
                // the table and used once the matrix has been loaded.
                var rowEditableOffs = new List<int>(1);
                // Clearing first means the matrix afterwards shows only the given entries and not
                // rows left from earlier.
                rows.Clear();
                foreach (CategoryEntry entry in entries)
                {
                    rows.Add();
                    int index = rows.Count - 1;
                    dataTable.SetValue("RowNo", index, index + 1);
                    dataTable.SetValue("Code", index, entry.Code);
                    dataTable.SetValue("Desc", index, entry.Description);
                    dataTable.SetValue("Entity", index, entry.Entity);
                    dataTable.SetValue("ClassCode", index, entry.ClassCode);
                    dataTable.SetValue("OutService", index, entry.OutOfService);
                    dataTable.SetValue("OrgCode", index, entry.OriginalCode);
                    rowEditableOffs.Add(index + 1);
                }
                // Cell settings are applied after the matrix is loaded, so that they act on the
                // rows it now holds.
                matrix.LoadFromDataSourceEx();
                foreach (int rowEditableOff in rowEditableOffs)
                {
                    // This runs for every loaded row, while rows added later through AddEmptyRow
                    // are not locked here; for example, entries at table indices 0 and 1 lock
                    // column 1 on matrix rows 1 and 2.
                    commonSetting.SetCellEditable(rowEditableOff, 1, false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Empties the "Delete" DataTable, so GetDeletedFormData returns an empty list until new
        /// codes are put into it.
        /// </summary>
        [PostSharp.Patterns.Diagnostics.Log]
        public static void ClearDeletedData(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            DataTables dataTables = dataSources.DataTables;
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
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
