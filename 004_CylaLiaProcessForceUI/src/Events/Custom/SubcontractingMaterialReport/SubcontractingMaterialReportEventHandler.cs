/*
 * Handles a link press on the DocNum column of grid "Rpt" in the DORBEFEN_SubMtRpt form by reading
 * that row's DocEntry and opening the Stock Transfer form on it. HandleEvent limits this handler
 * to that form type.
 */
using CylaLia.Core.Connection;
using Connection = CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Resources;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SubcontractingMaterialReport
{
    [EnableEvent("DORBEFEN_SubMtRpt")]
    internal class SubcontractingMaterialReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Rpt" && itemEvent.ColUID == "DocNum")
            {
                Grid rpt = itemEvent.CurrentForm.Items.Item("Rpt").Specific;
                // The event gives the grid's displayed row, so it is mapped to its data-table row
                // before DocEntry is read.
                var docEntry = rpt.DataTable.GetValue("DocEntry", rpt.GetDataTableRowIndex(itemEvent.Row));

                Connection.ConnectionHolder.Application.OpenForm(
                    BoFormObjectEnum.fo_StockTransfers, 
                    "", 
                    docEntry.ToString());
                
                // Stops the default link handling from also running after the Stock Transfer form
                // is opened.
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SubMtRpt";
        }
    }
}
