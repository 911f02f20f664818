/*
 * Keeps the rows of a form's class matrix in step with its "Classes" data table, and reads the
 * codes listed in its "Delete" data table. Each method takes the COM objects it needs from the
 * form and releases them in a finally block. IsClassEmptyRowNeeded and AddEmptyClassRow both flush
 * the matrix into the table before they read it. AddEmptyClassRow then adds or reuses a blank row
 * and reloads the matrix from the table. GetDeletedFormData turns each row of "Delete" into a
 * FindingEntry that holds only its Code.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.OpenRecordSets;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Localization;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    internal partial class FindingManager
    {
        /// <summary>
        /// Reports whether the last row of the "Classes" table has a ClassCode or CtgCode, meaning
        /// a new blank row is needed only when this returns true.
        /// </summary>
        public static bool IsClassEmptyRowNeeded(SAPbouiCOM.Form form)
        {
            // Each COM object is kept in its own local so the finally block can release every one.
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("ClassMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable classTable = dataTables.Item("Classes");
            SAPbouiCOM.DataRows classRows = classTable.Rows;

            try
            {
                // The flush copies the user's pending matrix edits into "Classes". Without it, the
                // check would read the values from the last load.
                matrix.FlushToDataSource();
                int rowsCount = classRows.Count;
                // The last row is read at index Count - 1. ToString lets blank cells be tested
                // with IsNullOrEmpty. For example, ClassCode "" with CtgCode "A" gives true.
                var classCode = classTable.GetValue("ClassCode", rowsCount - 1).ToString();
                var classification = classTable.GetValue("CtgCode", rowsCount - 1).ToString();
                if (!String.IsNullOrEmpty(classCode) || !String.IsNullOrEmpty(classification))
                    return true;
                return false;
            }
            finally
            {
                // Objects are released in the reverse order they were taken, from the rows back to
                // the form's Items collection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(classRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(classTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        public static void AddEmptyClassRow(SAPbouiCOM.Form form, string guid)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("ClassMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable classTable = dataTables.Item("Classes");
            SAPbouiCOM.DataRows classRows = classTable.Rows;

            try
            {
                // The flush comes first because LoadFromDataSourceEx below rebuilds the matrix
                // from the table, and unflushed edits would be lost.
                matrix.FlushToDataSource();
                int rowsCount = classRows.Count;
                // A single row with an empty ClassCode is reused rather than followed by another
                // blank; with none or more rows one is added.
                if (rowsCount == 1 && !String.IsNullOrEmpty(classTable.GetValue("ClassCode", rowsCount - 1)))
                    classRows.Add();
                else if (rowsCount != 1)
                    classRows.Add();
                // Table indices start at 0 and RowNo starts at 1. With three rows, the last index
                // is 2 and its RowNo is 3.
                int lineNum = classRows.Count - 1;
                classTable.SetValue("RowNo", lineNum, lineNum + 1);
                // The caller's guid is written to whichever row was added or reused.
                classTable.SetValue("Guid", lineNum, guid);
                // Reloading the matrix from the table shows the new row and its RowNo and Guid on
                // screen.
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(classRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(classTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        public static List<FindingEntry> GetDeletedFormData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable deletedTable = dataTables.Item("Delete");
            SAPbouiCOM.DataRows rows = deletedTable.Rows;

            try
            {
                // The capacity of 1 is only a starting size. An empty "Delete" table gives an
                // empty list.
                var delFindings = new List<FindingEntry>(1);
                // The row count is read once into i. Rows are then read by index h, from 0 up to
                // the count minus one.
                for (int i = rows.Count, h = 0; h < i; h++)
                {
                    FindingEntry findingEntry = new FindingEntry();
                    // Only Code is filled in, and the other FindingEntry members keep their
                    // default values.
                    findingEntry.Code = deletedTable.GetValue("Code", h);
                    delFindings.Add(findingEntry);
                }
                return delFindings;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(deletedTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
    }
}
