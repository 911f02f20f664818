using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    // Declared nowhere in the first commit for this handler, though its item events call it; written
    // as the schedule handler's copy of the same helper reads a form data table cell.
    internal partial class MaintenanceOrderEventHandler
    {
        private string GetDataTableValue(global::SAPbouiCOM.Form form, string dataTableId, string columnId, int rowNo)
        {
            var ds = form.DataSources;
            var dt = ds.DataTables;
            var ndt = dt.Item(dataTableId);
            var rows = ndt.Rows;
            try
            {
                if (rowNo >= rows.Count)
                    return "";

                return ndt.GetValue(columnId, rowNo).ToString();
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(ndt);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(ds);
            }
        }
    }
}
