/*
 * Turns link clicks in a grid of the DORBEFEN_SemiRpt form into navigation. The DocNum column
 * opens form DORBEFEN_6 for the row's DocEntry. The U_ItemCode column opens the bill of materials
 * for the row's item code and revision. Both cases stop the default link action.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.SemiCoproductReport
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_SemiRpt")]
    class SemiCoproductReportEventHandler : ApplicationItemEvent
    {
        public SemiCoproductReportEventHandler() { }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
            DataTable dataTable = grid.DataTable;
            // The grid row is mapped to its data-table row, since the two can differ. Every value
            // below is read from the data table at that index.
            int rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
            string columnId = itemEvent.ColUID;
            if (columnId != "U_ItemCode")
            {
                // Clicks in any other column return without touching the bubble flag, so the
                // default handling goes on.
                if (columnId != "DocNum")
                    return;

                dynamic docEntry = dataTable.GetValue("DocEntry", rowIndex);
                FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), ObjectTypes.DORBEFEN_UDO_Service);
                this.SetBubbleEvent(false);
            }
            else
            {
                this.SetBubbleEvent(false);
                dynamic itemCode = dataTable.GetValue("U_ItemCode", rowIndex);
                dynamic revision = dataTable.GetValue("U_Revision", rowIndex);
                FormOpener.OpenBillOfMaterials(itemCode, revision);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SemiRpt";
        }
    }
}
