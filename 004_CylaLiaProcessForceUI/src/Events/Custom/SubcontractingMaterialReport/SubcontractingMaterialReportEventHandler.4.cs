/*
 * Opens the stock transfer behind a row of the report grid "Rpt" when its DocNum link is pressed,
 * on forms of type DORBEFEN_SubMtRpt, and then stops the default link action.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database.MetaData;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.HelperClasses.FormActions.SubcontractingMaterialReport;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SubcontractingMaterialReport
{
    [EnableEvent("DORBEFEN_SubMtRpt")]
    class SubcontractingMaterialReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Rpt" && itemEvent.ColUID == "DocNum")
            {
                Grid grid = (Grid)itemEvent.CurrentForm.Items.Item("Rpt").Specific;
                // The row is mapped through GetDataTableRowIndex because the grid row need not be
                // the same as the data table row.
                var objDocEntry = grid.DataTable.GetValue("DocEntry", grid.GetDataTableRowIndex(itemEvent.Row));
                ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_StockTransfers, "", objDocEntry.ToString());
                // Keeps the default link handling from running after the stock transfer form is
                // opened.
                SetBubbleEvent(false);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            
            return itemEvent.FormTypeEx == "DORBEFEN_SubMtRpt";
        }
    }
}
