/*
 * Fills the form's data tables from a list of finding entries and refreshes the matrices bound to
 * them. LoadHeaderData writes one row per entry into the "Data" table, reloads "DataMtx" and locks
 * the first column of each loaded row. LoadAllChildData flattens every entry's classes into the
 * "AllClasses" table, tagging each row with the class's Guid. LoadChildData then copies the
 * "AllClasses" rows whose Guid equals a given value into "Classes" and reloads "ClassMtx", so it
 * finds rows only after LoadAllChildData has run. Each method releases the COM objects it obtained
 * in a finally block.
 */
using System;
using System.Collections.Generic;



using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;


using SAPbouiCOM;

using Diag = System.Diagnostics;
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    partial class FindingManager
    {
        [Log]
        public static void LoadHeaderData(Form form, List<FindingEntry> entries)
        {
            try
            {
                var items = form.Items;
                var item = items.Item("DataMtx");
                var matrix = item.Specific as SAPbouiCOM.Matrix;
                var mtxSettings = matrix.CommonSetting;


                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var classes = dataTables.Item("Data");
                var rows = classes.Rows;
                try
                {
                    List<int> uneditableRows = new List<int>(1);
                    // Clearing first makes a reload replace the rows rather than append; an empty
                    // list leaves the table and matrix empty.
                    rows.Clear();

                    foreach (var entry in entries)
                    {
                        rows.Add();
                        // Data table rows are 0-based, so the new row is at Count - 1; RowNo and
                        // the locked row number use idx + 1, e.g. three entries give idx 0..2,
                        // RowNo 1..3 and locked matrix rows 1..3.
                        var idx = rows.Count - 1;

                        classes.SetValue("RowNo", idx, idx + 1);
                        classes.SetValue("Code", idx, entry.Code);
                        classes.SetValue("Desc", idx, entry.Description);
                        // The boolean is stored as the string "Y" or "N".
                        classes.SetValue("General", idx, entry.General ? "Y": "N");
                        classes.SetValue("Guid", idx, entry.Guid);
                        classes.SetValue("OrgCode", idx, entry.OriginalCode);
                        uneditableRows.Add(idx + 1);
                    }
                    // Editability is set only after the matrix is loaded from the table, so the
                    // locks apply to the rows just loaded.
                    matrix.LoadFromDataSourceEx(false);
                    foreach (var uneditableRow in uneditableRows)
                    {
                        // Only column 1 is locked; other cells keep their default editability.
                        mtxSettings.SetCellEditable(uneditableRow, 1, false);
                    }
                    
                }
                finally
                {
                    // Runs even when filling fails; objects are released in roughly the reverse
                    // order they were obtained, while the form itself stays with the caller.
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(classes);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(mtxSettings);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                }


            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        [Log]
        public static void LoadAllChildData(Form form, List<FindingEntry> entries)
        {
            try
            {
                var items = form.Items;
                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var allClasses = dataTables.Item("AllClasses");
                var rows = allClasses.Rows;

                try
                {
                    // Clearing first means every call rebuilds the full list from the entries
                    // passed in.
                    rows.Clear();
                    foreach (var entry in entries)
                    {
                        // An entry with no classes adds no rows.
                        foreach (var Class in entry.Classes)
                        {
                            rows.Add();
                            var idx = rows.Count - 1;

                            allClasses.SetValue("ClassCode", idx, Class.ClassCode);
                            allClasses.SetValue("CtgCode", idx, Class.CategoryCode);
                            // This per-class Guid is the value LoadChildData compares against its
                            // guid argument.
                            allClasses.SetValue("Guid", idx, Class.Guid);
                        }
                    }
                }
                finally
                {                    
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(allClasses);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);                   
                    Memory.ReleaseComObject(items);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }


        [Log]
        public static void LoadChildData(Form form, List<FindingEntry> entries, string guid)
        {
            try
            {
                var items = form.Items;
                var item = items.Item("ClassMtx");
                var matrix = item.Specific as SAPbouiCOM.Matrix;
                var mtxSettings = matrix.CommonSetting;


                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var classes = dataTables.Item("Classes");
                var rows = classes.Rows;

                var allClasses = dataTables.Item("AllClasses");
                var rows2 = allClasses.Rows;

                try
                {
                    // Only "Classes" is cleared; "AllClasses" is read but left as it is.
                    rows.Clear();

                    var allClassesCount = rows2.Count;
                    for (int i = 0; i < allClassesCount; i++)
                    {
                        // Plain string equality, so the match is case-sensitive.
                        var entryGuid = allClasses.GetValue("Guid", i).ToString();
                        if (entryGuid == guid)
                        {
                            rows.Add();
                            var idx = rows.Count - 1;
                            // RowNo counts matches, not source rows: matches at "AllClasses" rows
                            // 2 and 5 become "Classes" rows 0 and 1 with RowNo 1 and 2.
                            classes.SetValue("RowNo", idx, idx + 1);
                            classes.SetValue("ClassCode", idx, allClasses.GetValue("ClassCode", i));
                            classes.SetValue("CtgCode", idx, allClasses.GetValue("CtgCode", i));
                            classes.SetValue("Guid", idx, allClasses.GetValue("Guid", i));
                        }
                    }

                    // Reloads "ClassMtx" from "Classes", so the matrix shows only the matched
                    // rows.
                    matrix.LoadFromDataSourceEx(false);
                }
                finally
                {                    
                    // Released in the finally block whether or not copying the matching rows
                    // succeeds.
                    Memory.ReleaseComObject(rows2);
                    Memory.ReleaseComObject(allClasses);
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(classes);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(mtxSettings);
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
    }
}
