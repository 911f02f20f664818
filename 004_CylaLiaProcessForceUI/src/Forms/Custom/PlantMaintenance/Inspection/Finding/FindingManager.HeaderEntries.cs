/*
 * Reads and edits rows of the form's "Data" table behind the "DataMtx" matrix, and empties its
 * "Delete" table. Methods that touch "General" first flush the matrix into the table so on-screen
 * edits count, and the one that writes it reloads the matrix afterward. Each method releases every
 * COM wrapper it fetched in a finally block, so they are freed even when a call throws. A row
 * number outside 0 to Count-1 gives a default result instead of an error.
 */
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    internal partial class FindingManager
    {
        /// <summary>
        /// True only when the row's "General" cell reads exactly "Y"; any other value, or an
        /// out-of-range row such as 5 in a 5-row table, gives false.
        /// </summary>
        public static bool IsHeaderEntryGeneral(SAPbouiCOM.Form form, int rowNo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                // Without this flush, a value the user just changed in the matrix would not yet be
                // in the table, and the old value would be read.
                matrix.FlushToDataSource();
                if (rowNo >= 0 && rowNo < dataRows.Count)
                {
                    return dataTable.GetValue("General", rowNo).ToString() == "Y";
                }
                return false;
            }
            finally
            {
                // Children are released before the parents they were fetched from.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        
        /// <summary>
        /// No flush happens here, so "Guid" comes from the table as of the last flush or load; an
        /// out-of-range row yields an empty string.
        /// </summary>
        public static string GetHeaderGuid(SAPbouiCOM.Form form, int rowNo)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                if (rowNo >= 0 && rowNo < dataRows.Count)
                {
                    return dataTable.GetValue("Guid", rowNo);
                }
                return "";
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
            }
        }        
        
        public static void ClearDeletedData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Delete");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                // Removes every row of "Delete".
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
        
        /// <summary>
        /// Sets the row's "General" cell to "N" and reloads the matrix so the change shows; an
        /// out-of-range row still gets the flush and reload, just without the edit.
        /// </summary>
        internal static void RestoreGeneral(SAPbouiCOM.Form form, int rowNo)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("DataMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.DataTables dataTables = dataSource.DataTables;
            SAPbouiCOM.DataTable dataTable = dataTables.Item("Data");
            SAPbouiCOM.DataRows dataRows = dataTable.Rows;
            try
            {
                // Flushing first keeps the user's other unsaved matrix edits, which the reload
                // would otherwise replace with older table values.
                matrix.FlushToDataSource();
                if (rowNo >= 0 && rowNo < dataRows.Count)
                {
                    dataTable.SetValue("General", rowNo, "N");
                }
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

        private sealed partial class CodeHolder
        {
            /// <summary>
            /// Typed as object, so a value type stored here is boxed.
            /// </summary>
            public object code;
        }
    }
}
