/*
 * Keeps a blank row at the bottom of the "DataMtx" matrix, which is backed by the form's "Data"
 * data table. Both methods first flush the matrix into the table, read or change the table, and
 * release every COM wrapper they took in a finally block. IsHeaderEmptyRowNeeded tells whether the
 * last row has a Code. AddEmptyHeaderRow adds or reuses a row, numbers it, gives it a new Guid and
 * reloads the matrix.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    partial class FindingManager
    {
        [Log]
        public static void AddEmptyHeaderRow(Form form)
        {
            Items items = form.Items;
            Item itm = items.Item("DataMtx");
            Matrix mtx = itm.Specific as Matrix;
            DataSource Datas = form.DataSources;
            DataTables tables = Datas.DataTables;
            DataTable dsData = tables.Item("Data");
            DataRows rows = dsData.Rows;
            try
            {
                // Copies the user's edits from the matrix into the table, so the row count and
                // Code checks below see what is on screen.
                mtx.FlushToDataSource();
                int rowsCount = rows.Count;
                // A single row with no Code is reused rather than duplicated; with none, or more
                // than one row, a row is always added, whatever the last Code holds.
                if (rowsCount == 1 && !string.IsNullOrEmpty(dsData.GetValue("Code", rowsCount - 1)))
                    rows.Add();
                else if (rowsCount != 1)
                    rows.Add();
                // Read after any Add, so it points at the added row, or at the reused single row.
                int lastRow = rows.Count - 1;
                // RowNo is one-based: with three rows, lastRow is 2 and RowNo becomes 3.
                dsData.SetValue("RowNo", lastRow, lastRow + 1);
                dsData.SetValue("Guid", lastRow, Guid.NewGuid().ToString());
                // Pushes the changed table back into the matrix so the new row appears.
                mtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases run in reverse order of acquisition and also happen when an exception
                // is thrown.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsData);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Datas);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itm);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
        [Log]
        public static bool IsHeaderEmptyRowNeeded(Form form)
        {
            Items items = form.Items;
            Item itm = items.Item("DataMtx");
            Matrix mtx = itm.Specific as Matrix;
            DataSource Datas = form.DataSources;
            DataTables tables = Datas.DataTables;
            DataTable dsData = tables.Item("Data");
            DataRows rows = dsData.Rows;
            bool result;
            try
            {
                mtx.FlushToDataSource();
                int rowsCount = rows.Count;
                var lastValue = dsData.GetValue("Code", rowsCount - 1).ToString();
                // True means the last row already holds a Code, so a fresh blank row is needed.
                result = !string.IsNullOrEmpty(lastValue);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsData);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Datas);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itm);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
            return result;
        }
    }
}
