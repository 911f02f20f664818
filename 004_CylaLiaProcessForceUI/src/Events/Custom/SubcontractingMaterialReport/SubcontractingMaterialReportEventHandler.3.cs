/*
 * Makes the DocNum link in the "Rpt" grid open the matching Stock Transfer instead of running the
 * default link action. It applies only to forms whose FormTypeEx matches
 * FormSubcontractingMaterialReport.FormType.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.UI.Formating;

namespace CylaLia.ProcessForce.UI.Events.Custom.SubcontractingMaterialReport
{
    [EnableEvent("DORBEFEN_SubMtRpt")]
    class SubcontractingMaterialReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);

            if (itemEvent.ItemUID == "Rpt" && itemEvent.ColUID == "DocNum")
            {
                Grid grid = itemEvent.CurrentForm.Items.Item("Rpt").Specific;
                // The grid row is first mapped to its data table row, because the two indexes can
                // differ.
                var docEntry = grid.DataTable.GetValue("DocEntry", grid.GetDataTableRowIndex(itemEvent.Row));

                // DocEntry, not the displayed DocNum, is passed as the key that opens the
                // transfer.
                ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_StockTransfers, "", docEntry.ToString());
                // Cancels the grid's default link behaviour.
                SetBubbleEvent(false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormSubcontractingMaterialReport.FormType ? true : false;
        }
    }
}
