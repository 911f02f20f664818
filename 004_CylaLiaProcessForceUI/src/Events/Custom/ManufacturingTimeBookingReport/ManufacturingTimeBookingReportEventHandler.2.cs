using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeBookingReport
{
    [EnableEvent("DORBEFEN_MorTrRpt")]
    class ManufacturingTimeBookingReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Rpt")
            {
                SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item("Rpt").Specific as SAPbouiCOM.Grid;
                SAPbouiCOM.DataTable dataTable = grid.DataTable;
                if (itemEvent.ColUID == "DocNum")
                {
                    // The grid row and the data-table row can differ when the grid is sorted or
                    // collapsed, so every lookup maps itemEvent.Row through GetDataTableRowIndex
                    // first.
                    var currentFormUniqueId = dataTable.GetValue("Object", grid.GetDataTableRowIndex(itemEvent.Row)).Trim();
                    var docentry = dataTable.GetValue("DocEntry", grid.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim();
                    // Any source object other than DORBEFEN_OperTimeRec opens as an adjustment
                    // document, so a new object type in the report would land here.
                    if (currentFormUniqueId == "DORBEFEN_OperTimeRec")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_86", docentry, ObjectTypes.BookingOperations);
                    }
                    else
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_87", docentry, ObjectTypes.AdjustmentOperations);
                    }
                    // Cancelling the bubble stops the grid's default link handling after the
                    // custom form has been opened.
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "U_OprCode")
                {
                    string key = dataTable.GetValue("U_OprCode", grid.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim();
                    // The grid holds the operation code, not the record key, so Code is looked up
                    // in @DORBEFEN_OOPR by U_OprCode before the form can be opened.
                    string idFromCode = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", key);
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", idFromCode, ObjectTypes.Operation, false);
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "U_RscCode")
                {
                    string key = dataTable.GetValue("U_RscCode", grid.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim();
                    // Resources follow the same rule, resolving Code from @DORBEFEN_ORSC by
                    // U_RscCode.
                    string idFromCode = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSC", "Code", "U_RscCode", key);
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", idFromCode, ObjectTypes.Resource, false);
                    SetBubbleEvent(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler runs only for forms whose FormTypeEx matches TypeEx.
            return itemEvent.FormTypeEx == TypeEx;
        }
    }
}
