/*
 * When a DocNum link in the "Rpt" grid is pressed, opens the stock transfer whose DocEntry sits in
 * that grid row, in place of the grid's own link handling. Only forms of type "DORBEFEN_SubMtRpt"
 * reach this handler, through HandleEvent.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.SAPFormWrappers;
using CylaLia.ProcessForce.API.Database.QueryTool;
using CylaLia.ProcessForce.API.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Reports;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DataBinding.Generators;
using CylaLia.Core.Controls;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Events.Custom.RouteCardSchedulingFormClasses;
using System.Data.SqlClient;
using static CylaLia.Core.DI.FrameworkEnums;
using CylaLia.ProcessForce.API.Core.Connection;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using Inventory = CylaLia.ProcessForce.API.Tools.ItemUtils.Inventory;
using SAPforms = CylaLia.ProcessForce.API.UI.Controls;

namespace CylaLia.ProcessForce.UI.Events.Custom.SubcontractingMaterialReport
{
    [EnableEvent("DORBEFEN_SubMtRpt")]
    class SubcontractingMaterialReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Rpt" && itemEvent.ColUID == "DocNum")
            {

            // The grid is fetched only after both the item and column match, so link presses
            // elsewhere on the form do nothing here.
            Grid itemGrid = (Grid)itemEvent.CurrentForm.Items.Item("Rpt").Specific;

                // The grid row is first mapped to its data table row, since the visible row number
                // and the data table index need not match. Despite its name, the value read is the
                // row's DocEntry.
                object ItemCode = itemGrid.DataTable.GetValue("DocEntry", itemGrid.GetDataTableRowIndex(itemEvent.Row));
                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_StockTransfers, "", ItemCode.ToString());
                // Cancelling stops the default link action once the form has already been opened.
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SubMtRpt";
        }

    }
}
