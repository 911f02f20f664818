/*
 * Reads one cell of the form's "Data" data table after first pushing the "DataMtx" matrix's
 * on-screen values into its data sources, then releases every COM object it fetched.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    using Core.UI.Attributes;
    using Core.UI.Events;
    using System;

    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        private static string GetDataTableValue(SAPbouiCOM.Form form, string columnId, int rowNo)
        {
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");

            var items = form.Items;
            var dataMatrix = items.Item("DataMtx");
            var sapObj = dataMatrix.Specific as SAPbouiCOM.Matrix;

            try
            {
                // Without this flush, GetValue can miss values still held only in the matrix
                // cells.
                sapObj.FlushToDataSource();
                // The invariant culture keeps the text the same under any regional settings.
                return dataTable.GetValue(columnId, rowNo).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            finally
            {
                // Runs even if the flush or read throws; the form belongs to the caller and is not
                // released.
                Core.DI.Tools.Memory.ReleaseComObject(sapObj);
                Core.DI.Tools.Memory.ReleaseComObject(dataMatrix);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
    }
}
