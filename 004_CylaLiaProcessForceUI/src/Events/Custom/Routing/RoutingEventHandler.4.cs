/*
 * Keeps a routing form's detail grids in step with their database sources when the selected
 * operation or resource changes. Each handler freezes the form and first writes the grid's current
 * rows back into the matching DB data source, keyed by the listed columns. It then clears the
 * grid's DataTable, reloads only the rows whose U_RtgOprCode matches the chosen operation, and
 * fills in the display names. The finally block thaws the form on every path, including early
 * returns.
 */
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Attributes;
using CylaLia.ProcessForce.Forms.Custom.Routing;
using CylaLia.ProcessForce.Forms.Custom.Routing.Button;
using CylaLia.ProcessForce.UI.EventHandlers.ItemEvents;
using SAPbouiCOM;
using System.Collections.Generic;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        public static void OperationsRowChanged(Form frm, int rownum)
        {
            try
            {
                // Freezing before the early return is fine, because the finally block still thaws
                // the form when rownum is 0.
                frm.Freeze(true);
                if (rownum == 0) return;

                DataTable dataTable;
                DBDataSource dbSource;

                dataTable = frm.DataSources.DataTables.Item("OprPrpDT");
                dbSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");

                var propertyNames = new List<string>{"U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                // Edits in the properties table are saved into RTG2 before the table is cleared,
                // so switching rows does not drop them.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, dbSource, propertyNames, "");

                string cellID;
                // rownum is one-based while the source is zero-based, so grid row 3 reads source
                // row 2.
                cellID = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG1").GetValue("U_RtgOprCode", rownum - 1);

                var param = new Dictionary<string, string>();
                param.Add("U_RtgOprCode", cellID.Trim());

                dataTable.Rows.Clear();

                // Only RTG2 rows whose U_RtgOprCode equals the trimmed code are loaded back into
                // the now-empty table.
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dataTable, dbSource, param);

                FillOperationPrpNames(dataTable);
                FillWordCodesNames(dataTable);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public static void ResourceComboBoxChanged(Form frm, object new_Value, bool copyFromDB = true)
        {
            try
            {
                frm.Freeze(true);
                DataTable dataTable;
                DBDataSource dbSource;

                dataTable = frm.DataSources.DataTables.Item("OprRscDT");
                dbSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                // With copyFromDB false, the write-back and the first clear are both skipped.
                if (copyFromDB)
                {
                    var propertyNames = new List<string>{"U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, dbSource, propertyNames, "");
                    dataTable.Rows.Clear();
                }
                // This runs before the "N/A" check, so it also happens when no operation is
                // chosen.
                ResourcesRowChanged(frm, -1, false);
                if (new_Value.ToString() == "N/A") return;
                var param = new Dictionary<string, string> { { "U_RtgOprCode", new_Value.ToString().Trim() } };
                dataTable.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dataTable, dbSource, param);

                FillResourceNames(dataTable);
                string machineUnified = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "MDStyle");
                // Unified codes are filled only when the OADM MDStyle value is "U".
                if (!string.IsNullOrEmpty(machineUnified) && machineUnified == "U")
                    FillOcrCodesUnified(dataTable);
                Grid grd = (Grid)(frm.Items.Item("rtgRscGrd").Specific);
                SetMachineCodeEditable(grd);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
    }
}
