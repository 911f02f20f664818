/*
 * Handles link presses in the DocNum column of the "Rpt" grid on "DORBEFEN_SubMtRpt" forms. It
 * opens the stock transfer for that row and suppresses the grid's own link behaviour.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Keywords;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Utils;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using static CylaLia.Core.UI.Events.PItemEvent;

namespace CylaLia.ProcessForce.UI.Events.Custom.SubcontractingMaterialReport
{
    [EnableEvent("DORBEFEN_SubMtRpt")]
    internal class SubcontractingMaterialReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Rpt" && itemEvent.ColUID == "DocNum")
            {
                Grid mtx = itemEvent.CurrentForm.Items.Item("Rpt").Specific;
                // The pressed grid row is mapped to its data table row before reading, because the
                // two indexes need not match.
                var row = mtx.GetDataTableRowIndex(itemEvent.Row);
                // The document is opened by DocEntry, not by the DocNum shown in the clicked
                // column.
                var docNum = mtx.DataTable.GetValue("DocEntry", row);
                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_StockTransfers, "", docNum.ToString());
                // This prevents the default link handling from also running.
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SubMtRpt";
        }
    }
}
