/*
 * Moves effective meter type records between the user table @DORBEFEN_OEMT, UDO documents that
 * add, update and delete them, and a SAPbouiCOM form whose matrix DataMtx is bound to the form
 * data table Data. GetDatabaseData reads the stored rows and LoadData writes them into Data and
 * refreshes the matrix. After the user edits, GetFormData reads the rows back and SaveData adds or
 * updates them, while GetDeletedFormData and DeleteData handle the codes held in the Delete table,
 * which ClearDeletedData empties. The OriginalCode value, kept in the OrgCode column, is the
 * shared marker that tells a stored row from a new one. Each form method releases the COM objects
 * it obtains, in reverse order, inside a finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.EffectiveMeterType;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.EffectiveMeterType
{
    /// <summary>
    /// All members are static, so the class is used without an instance, and the Log attribute adds
    /// PostSharp logging around its methods.
    /// </summary>
    [Log]
    class EffectiveMeterTypeManager
    {
        #region Constructors

        public EffectiveMeterTypeManager()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads every row of the table into entries, mapping the stored U_EntryType value through
        /// EntryTypeConverter, and returns an empty list when the table has no rows.
        /// </summary>
        public static List<EffectiveMeterTypeEntry> GetDatabaseData()
        {
            try
            {
                QueryManager queryManager = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_OEMT"
                };

                // Only these five columns are fetched, so only these five entry properties (plus
                // OriginalCode) are filled.
                queryManager.SetSimpleResultFields("Code", "U_TypeName", "U_EntryType", "U_MeterUnit", "U_MeterUnitName");

                List<EffectiveMeterTypeEntry> items = new List<EffectiveMeterTypeEntry>(1);

                using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters(""))
                {
                    // The record set is walked by count and MoveNext rather than an end-of-file
                    // check, so exactly RecordCount entries are built.
                    int count = recordSet.RecordCount;
                    if (count == 0)
                        return items;

                    for (int i = 0; i < count; ++i)
                    {
                        EffectiveMeterTypeEntry item = new EffectiveMeterTypeEntry();

                        item.Code = recordSet.Fields.Item("Code").Value;
                        item.TypeName = recordSet.Fields.Item("U_TypeName").Value;
                        item.EntryType = EntryTypeConverter.Convert(recordSet.Fields.Item("U_EntryType").Value);
                        item.MeterUnit = recordSet.Fields.Item("U_MeterUnit").Value;
                        item.MeterUnitName = recordSet.Fields.Item("U_MeterUnitName").Value;
                        // Setting OriginalCode to Code marks the entry as already stored, which
                        // SaveData later uses to choose Update instead of Add.
                        item.OriginalCode = item.Code;

                        items.Add(item);

                        recordSet.MoveNext();
                    }

                    return items;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one entry per row of the Data table, including blank rows, so callers must be
        /// ready for entries with an empty Code.
        /// </summary>
        public static List<EffectiveMeterTypeEntry> GetFormData(Form form)
        {
            try
            {
                Items items = form.Items;
                Item item = items.Item("DataMtx");

                Matrix matrix = item.Specific as Matrix;

                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Data");
                DataRows dataRows = dataTable.Rows;

                List<EffectiveMeterTypeEntry> formDatabaseEntries = new List<EffectiveMeterTypeEntry>(1);

                try
                {
                    // Pushes the user's pending matrix edits into the Data table first; without
                    // this the loop would read the values from before the edits.
                    matrix.FlushToDataSource();

                    int rowsCount = dataRows.Count;

                    for (int rowNumber = 0; rowNumber < rowsCount; ++rowNumber)
                    {
                        EffectiveMeterTypeEntry effectiveMeterEntry = new EffectiveMeterTypeEntry();

                        // Data table column names differ from the database fields, for example
                        // MtUnitName and OrgCode, and must match the form's table definition.
                        effectiveMeterEntry.Code = dataTable.GetValue("Code", rowNumber);
                        effectiveMeterEntry.TypeName = dataTable.GetValue("TypeName", rowNumber);
                        effectiveMeterEntry.EntryType = EntryTypeConverter.Convert(dataTable.GetValue("EntryType", rowNumber));
                        effectiveMeterEntry.MeterUnit = dataTable.GetValue("MeterUnit", rowNumber);
                        effectiveMeterEntry.MeterUnitName = dataTable.GetValue("MtUnitName", rowNumber);
                        // OrgCode is empty for rows the user added and holds the loaded Code for
                        // rows filled by LoadData.
                        effectiveMeterEntry.OriginalCode = dataTable.GetValue("OrgCode", rowNumber);

                        formDatabaseEntries.Add(effectiveMeterEntry);
                    }
                    return formDatabaseEntries;
                }
                finally
                {
                    // The form passed in is not released here; only the objects taken from it are.
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends a blank row to the matrix unless the table holds exactly one row whose OrgCode
        /// is empty, numbers the last row and reloads the matrix.
        /// </summary>
        public static void AddEmptyRow(Form form)
        {
            try
            {
                Items items = form.Items;
                Item item = items.Item("DataMtx");

                Matrix matrix = item.Specific as Matrix;

                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Data");
                DataRows dataRows = dataTable.Rows;

                try
                {
                    // Flushing first keeps the user's typed values, since the matrix is reloaded
                    // from the table below.
                    matrix.FlushToDataSource();
                    
                    int rowsCount = dataRows.Count;
                    // Worked cases: 0 rows adds one (RowNo 1); 3 rows adds a fourth at index 3
                    // (RowNo 4); 1 stored row adds a second; 1 row with empty OrgCode adds
                    // nothing.
                    if (rowsCount == 1 && !string.IsNullOrEmpty(dataTable.GetValue("OrgCode", rowsCount - 1)))
                        dataRows.Add();
                    else if (rowsCount != 1)
                        dataRows.Add();

                    // RowNo is one-based, so data table row 2 shows as 3. When no row was added,
                    // this rewrites the RowNo of the last existing row instead.
                    int addedRow = dataRows.Count - 1;
                    dataTable.SetValue("RowNo", addedRow, addedRow + 1);

                    // Reloading with false redraws the matrix from the Data table so the new row
                    // appears.
                    matrix.LoadFromDataSourceEx(false);
                }
                finally
                {
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns one entry per row of the Delete table with only Code set; no matrix flush is
        /// needed because this table is not shown in the matrix.
        /// </summary>
        public static List<EffectiveMeterTypeEntry> GetDeletedFormData(Form form)
        {
            try
            {
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Delete");
                DataRows dataRows = dataTable.Rows;

                List<EffectiveMeterTypeEntry> formDatabaseEntries = new List<EffectiveMeterTypeEntry>(1);

                try
                {
                    int rowsCount = dataRows.Count;

                    for (int rowNumber = 0; rowNumber < rowsCount; ++rowNumber)
                    {
                        EffectiveMeterTypeEntry effectiveMeterEntry = new EffectiveMeterTypeEntry();
                        effectiveMeterEntry.Code = dataTable.GetValue("Code", rowNumber);
                        formDatabaseEntries.Add(effectiveMeterEntry);
                    }
                    return formDatabaseEntries;
                }
                finally
                {
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes each entry with a non-empty Code and stops at the first failure, returning its
        /// translated message; rows deleted before that stay deleted.
        /// </summary>
        public static string DeleteData(List<EffectiveMeterTypeEntry> entries)
        {
            try
            {
                foreach (EffectiveMeterTypeEntry entry in entries)
                {
                    // Entries with an empty Code are skipped without error.
                    if (!string.IsNullOrEmpty(entry.Code))
                    {
                        // A new UDO document object is created for each entry and loaded by its
                        // key.
                        IEffectiveMeterType effectiveMeterType = UdoFactoryClass.CreateDocument("", ObjectTypes.EffectiveMeterType);
                        // GetByKey and Delete report success with 0, so any other value is treated
                        // as failure.
                        if (effectiveMeterType.GetByKey(entry.Code) == 0)
                        {
                            if (effectiveMeterType.Delete() != 0)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_DataCouldNotBeDeletedError", entry.Code);
                            }
                            else { continue; }
                        }
                        else
                        {
                            return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_DataCouldNotBeLoadedError", entry.Code);
                        }
                    }
                }
                // An empty string tells the caller that every entry was processed.
                return "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds or updates each entry with a non-empty Code, returns the first error as a
        /// translated message, and returns an empty string when all succeed.
        /// </summary>
        public static string SaveData(List<EffectiveMeterTypeEntry> entries)
        {
            try
            {
                foreach (EffectiveMeterTypeEntry entry in entries)
                {
                    // Blank rows, such as those from AddEmptyRow that were never filled, have an
                    // empty Code and are skipped.
                    if (!string.IsNullOrEmpty(entry.Code))
                    {
                        // An empty OriginalCode means the row has no stored record yet, so it is
                        // added rather than updated.
                        if (string.IsNullOrEmpty(entry.OriginalCode))
                        {
                            IEffectiveMeterType effectiveMeterType = UdoFactoryClass.CreateDocument("", ObjectTypes.EffectiveMeterType);
                            try
                            {
                                effectiveMeterType.Code = entry.Code;
                                // Name is given the same value as Code.
                                effectiveMeterType.Name = entry.Code;
                                effectiveMeterType.U_TypeName = entry.TypeName;
                                effectiveMeterType.U_EntryType = entry.EntryType;
                                effectiveMeterType.U_MeterUnit = entry.MeterUnit;
                                effectiveMeterType.U_MeterUnitName = entry.MeterUnitName;

                                if (effectiveMeterType.Add() != 0) {
                                    return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_DataCouldNotBeAddedError", entry.Code);
                                }
                            }
                            catch(Exception ex)
                            {
                                // Exceptions from one entry become a returned message, so entries
                                // already added before it remain saved.
                                return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_DataCouldNotBeAddedException", ex.Message, entry.Code);
                            }
                        }
                        else
                        {
                            IEffectiveMeterType effectiveMeterType = UdoFactoryClass.CreateDocument("", ObjectTypes.EffectiveMeterType);
                            try
                            {
                                // The record is loaded by OriginalCode, the key it was stored
                                // under, not by the possibly edited Code.
                                if (effectiveMeterType.GetByKey(entry.OriginalCode) != 0)
                                {
                                    return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_DataCouldNotBeLoadedError", entry.OriginalCode);
                                }
                                else if(entry.Code != entry.OriginalCode)
                                {
                                    return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_CodeCannotBeChangedError", entry.Code, entry.OriginalCode);
                                }

                                effectiveMeterType.Code = entry.Code;
                                effectiveMeterType.Name = entry.Code;
                                effectiveMeterType.U_TypeName = entry.TypeName;
                                effectiveMeterType.U_EntryType = entry.EntryType;
                                effectiveMeterType.U_MeterUnit = entry.MeterUnit;
                                effectiveMeterType.U_MeterUnitName = entry.MeterUnitName;

                                if (effectiveMeterType.Update() != 0)
                                {
                                    return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_DataCouldNotBeUpdatedError", entry.Code);
                                    
                                }
                            }
                            catch (Exception ex)
                            {
                                return Translation.GetTranslatedMessage("DORBEFEN_EffectiveMeterType_DataCouldNotBeUpdatedException", ex.Message, entry.Code);
                            }
                        }
                    }
                }
                return "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces the contents of the Data table with the given entries, reloads the matrix, then
        /// locks column index 1 on every loaded row.
        /// </summary>
        public static void LoadData(Form form, List<EffectiveMeterTypeEntry> entries)
        {
            try
            {
                Items items = form.Items;
                Item item = items.Item("DataMtx");

                Matrix matrix = item.Specific as Matrix;
                CommonSetting matrixCommonSetting = matrix.CommonSetting;

                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Data");
                DataRows dataRows = dataTable.Rows;

                try
                {
                    List<int> addedRows = new List<int>(1);

                    // Clearing first means the table holds only these entries; an empty list
                    // leaves the matrix empty.
                    dataRows.Clear();
                    foreach (EffectiveMeterTypeEntry entry in entries)
                    {
                        dataRows.Add();
                        int addedRow = dataRows.Count - 1;
                        dataTable.SetValue("RowNo", addedRow, addedRow + 1);

                        dataTable.SetValue("Code", addedRow, entry.Code);
                        dataTable.SetValue("TypeName", addedRow, entry.TypeName);
                        // EntryType is converted back with EntryTypeConverter into the value the
                        // table column holds, the reverse of the read in GetFormData.
                        dataTable.SetValue("EntryType", addedRow, EntryTypeConverter.Convert(entry.EntryType));
                        dataTable.SetValue("MeterUnit", addedRow, entry.MeterUnit);
                        dataTable.SetValue("MtUnitName", addedRow, entry.MeterUnitName);
                        // Writing OrgCode here lets GetFormData and SaveData recognise these rows
                        // as stored ones.
                        dataTable.SetValue("OrgCode", addedRow, entry.OriginalCode);

                        // Matrix rows are one-based, so table row 0 is matrix row 1; two entries
                        // give matrix rows 1 and 2.
                        addedRows.Add(addedRow + 1);
                    }

                    // Cells can only be locked after the matrix holds the rows, so the reload must
                    // come before SetCellEditable.
                    matrix.LoadFromDataSourceEx(false);

                    foreach (int addedRow in addedRows)
                    {
                        matrixCommonSetting.SetCellEditable(addedRow, 1, false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(matrixCommonSetting);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Empties the Delete table so the codes it held are not returned again by a later
        /// GetDeletedFormData.
        /// </summary>
        public static void ClearDeletedData(Form form)
        {
            try
            {
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Delete");
                DataRows dataRows = dataTable.Rows;

                try
                {
                    dataRows.Clear();
                }
                finally
                {
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
