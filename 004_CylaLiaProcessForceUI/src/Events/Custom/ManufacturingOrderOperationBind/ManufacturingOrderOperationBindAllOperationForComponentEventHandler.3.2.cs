/*
 * Replaces the default link behavior in the grid on the DORBEFEN_MOOBREP form: a link press on a
 * Routing or OprCode cell opens the matching master data form. The cell value is read from the
 * "Data" data table and then turned into the key the target form opens by.
 */
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOOBREP")]
    class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ColUID == "Routing")
                {
                    Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // The visible grid row can differ from the data table row, for example after
                    // sorting, so the row is mapped before the value is read.
                    int dataTableRowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                    string rtgCode = dataTable.GetValue("Routing", dataTableRowIndex);
                    // The routing master form opens by Code, so the routing code shown in the grid
                    // is first looked up in @DORBEFEN_ORTG.
                    var rtgEntry = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORTG", "Code", "U_RtgCode", rtgCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", rtgEntry, true);
                }
                else if (itemEvent.ColUID == "OprCode")
                {
                    Grid grid = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                    var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    int dataTableRowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                    string rtgOprCode = dataTable.GetValue("OprCode", dataTableRowIndex);
                    // The operation entry is resolved from the routing's operation code before the
                    // operation form is opened.
                    var oprEntry = ItemUtils.Technology.GetOperationCode(string.Empty, rtgOprCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", oprEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_5, false);
                }
            }
            finally
            {
                // Set in finally, so the bubble flag is false for every column and also when a
                // lookup or form opening throws.
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Limits this handler to events from the DORBEFEN_MOOBREP form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MOOBREP";
        }
    }
}
