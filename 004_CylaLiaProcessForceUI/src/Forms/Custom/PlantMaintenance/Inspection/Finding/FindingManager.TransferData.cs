/*
 * Merges the class rows edited in the ClassMtx matrix back into the AllClasses data table, grouped
 * by the Guid in the first Classes row. Matrix edits are flushed into Classes, AllClasses rows
 * with that Guid are deleted, the Classes rows are appended, and Classes is emptied.
 */
#pragma warning disable CS0618

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    internal partial class FindingManager
    {
        public static void TransferData(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Matrix matrix = form.Items.Item("ClassMtx").Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.DataTables dts = form.DataSources.DataTables;

            SAPbouiCOM.DataTable dt = dts.Item("Classes");
            SAPbouiCOM.DataRows rows = dt.Rows;

            SAPbouiCOM.DataTable dtAll = dts.Item("AllClasses");
            SAPbouiCOM.DataRows rowsAll = dtAll.Rows;

            // Pushes pending matrix edits into Classes; without it the Guid and codes read below
            // would be stale.
            matrix.FlushToDataSource();

            dynamic paramGuid = dt.GetValue("Guid", 0).ToString();

            // An empty Guid skips the merge, yet Classes is still cleared.
            if (!string.IsNullOrEmpty(paramGuid))
            {
                // Removing from the end keeps indexes valid: with 5 rows, removing row 3 shifts
                // only row 4, already checked.
                for (int i = rowsAll.Count - 1; i >= 0; i--)
                {
                    dynamic rowGuid = dtAll.GetValue("Guid", i).ToString();
                    if (rowGuid == paramGuid)
                    {
                        rowsAll.Remove(i);
                    }
                }

                int rowsCount = rows.Count;
                for (int i = 0; i < rowsCount; i++)
                {
                    rowsAll.Add();
                    int currentRow = rowsAll.Count - 1;
                    dynamic classGuid = dt.GetValue("Guid", i).ToString();
                    dynamic classCode = dt.GetValue("ClassCode", i).ToString();
                    dynamic ctgryCode = dt.GetValue("CtgCode", i).ToString();
                    // Values are copied only when ClassCode or CtgCode is non-empty.
                    if (!(string.IsNullOrEmpty(classCode) && string.IsNullOrEmpty(ctgryCode)))
                    {
                        dtAll.SetValue("Guid", currentRow, classGuid);
                        dtAll.SetValue("ClassCode", currentRow, classCode);
                        dtAll.SetValue("CtgCode", currentRow, ctgryCode);
                    }
                }
            }

            rows.Clear();
        }
    }
}
