/*
 * Keeps the routing form's property table in step with the selected resource row: table edits are
 * copied back into the database data source, then the table is refilled with only the chosen
 * operation and resource's rows. Item presses go to SwitchPanel before they are processed.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using static CylaLia.Core.UI.Messages.MessageHandler;
using CylaLia.Core.ExecutionContext;
using NLog;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingEventHandler : ApplicationItemEvent
    {
        public static void ResourcesRowChanged(Form frm, int rownum, bool freeze = true)
        {
            try
            {
                // Callers that already froze the form can pass false; the finally block unfreezes
                // under the same flag.
                if (freeze)
                {
                    frm.Freeze(true);
                }

                var dTable = frm.DataSources.DataTables.Item("OprRPrDT");
                var dbRows = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                var grid = ((Grid)frm.Items.Item("rtgRscGrd").Specific);
                var fieldList = new List<string>(new string[] { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" });
                // Saving before the clear keeps the edits made for the previously selected
                // resource.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dTable, dbRows, fieldList, "");
                dTable.Rows.Clear();

                // A negative row number only saves and clears, leaving the table empty.
                if (rownum >= 0)
                {
                    // The grid's row index is mapped to its data table row before the codes are
                    // read.
                    rownum = grid.GetDataTableRowIndex(rownum);
                    var oprCode = grid.DataTable.GetValue("U_RtgOprCode", rownum);
                    var rscCode = grid.DataTable.GetValue("U_RtgOprRscCode", rownum);


                    var columnBindings = new Dictionary<string, string>();
                    columnBindings.Add("U_RtgOprCode", oprCode.ToString());
                    columnBindings.Add("U_RtgOprRscCode", rscCode.ToString());
                    dTable.Rows.Clear();

                    // Only database rows matching both the operation code and the resource code
                    // are copied back.
                    DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dTable, dbRows, columnBindings, null);
                    
                    FillResourcePrpNames(dTable);
                    FillWordCodesNames(dTable);
                }
            }
            finally
            {
                if (freeze)
                {
                    frm.Freeze(false);
                }
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
    }
}
