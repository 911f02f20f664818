/*
 * Keeps the routing form's detail grids in step with the selected operation. Each handler freezes
 * the form, writes the grid's current DataTable rows back into the matching DB data source, then
 * clears the DataTable and reloads it with only the rows for the chosen operation code. Operation
 * properties use OprPrpDT with @DORBEFEN_RTG2, and resources use OprRscDT with @DORBEFEN_RTG3. The
 * Fill helpers then run on the freshly loaded rows, and the form is unfrozen even if a step
 * throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Common;
using CylaLia.ProcessForce.UI.ChooseFromList;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        public static void OperationsRowChanged(Form frm, int rownum)
        {
            try
            {
                frm.Freeze(true);
                // Row 0 saves and reloads nothing; other rows are treated as one-based, so row 3
                // reads the operation code at RTG1 offset 2.
                if (rownum != 0)
                {
                    var dt_oprPrp = frm.DataSources.DataTables.Item("OprPrpDT");
                    var dbds_R2 = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                    List<string> fillValuesProperties = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };

                    // The edits must be written back before the DataTable is cleared below, or
                    // they would be lost.
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_oprPrp, dbds_R2, fillValuesProperties);

                    var oprCode = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG1").GetValue("U_RtgOprCode", rownum - 1);
                    System.Collections.Generic.Dictionary<string, string> sqlParams = new System.Collections.Generic.Dictionary<string, string>();
                    sqlParams.Add("U_RtgOprCode", oprCode.Trim());
                    dt_oprPrp.Rows.Clear();
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt_oprPrp, dbds_R2, sqlParams);

                    FillOperationPrpNames(dt_oprPrp);
                    FillWordCodesNames(dt_oprPrp);
                }
            }
            finally
            {
                // Runs on every path, including exceptions, so the form is not left frozen.
                frm.Freeze(false);
            }
        }

        public static void ResourceComboBoxChanged(Form frm, object new_Value, bool copyFromDB = true)
        {
            try
            {
                frm.Freeze(true);
                var dt_oprRsc = frm.DataSources.DataTables.Item("OprRscDT");
                var dbds_R1 = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");

                // With copyFromDB false, the grid's current rows are not written back or cleared
                // here.
                if (copyFromDB)
                {
                    List<string> fillValuesProperties = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };

                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt_oprRsc, dbds_R1, fillValuesProperties);

                    dt_oprRsc.Rows.Clear();
                }
                ResourcesRowChanged(frm, -1, false);
                // The literal N/A skips the reload, so no resource rows are loaded for it.
                if (new_Value.ToString() != "N/A")
                {
                    System.Collections.Generic.Dictionary<string, string> sqlParams = new System.Collections.Generic.Dictionary<string, string>();
                    sqlParams.Add("U_RtgOprCode", new_Value.ToString().Trim());
                    dt_oprRsc.Rows.Clear();
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt_oprRsc, dbds_R1, sqlParams);

                    FillResourceNames(dt_oprRsc);
                    FillIssueMethod(dt_oprRsc);
                    string pricePerUOM = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "MDStyle");
                    // FillOcrCodesUnified runs only when OADM's MDStyle value is U; an empty or
                    // other result skips it.
                    if (!string.IsNullOrEmpty(pricePerUOM) && pricePerUOM == "U")
                    {
                        FillOcrCodesUnified(dt_oprRsc);
                    }
                    Grid g = ((Grid)(frm.Items.Item("rtgRscGrd").Specific));
                    SetMachineCodeEditable(g);
                }
            }
            finally
            {
                frm.Freeze(false);
            }
        }
    }
}
