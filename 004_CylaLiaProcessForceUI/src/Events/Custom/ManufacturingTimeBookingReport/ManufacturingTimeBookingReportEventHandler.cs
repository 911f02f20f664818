/*
 * Handles link-arrow presses in the "Rpt" grid of the manufacturing time booking report. It opens
 * the document, operation or resource form for the clicked row and cancels the default link
 * behaviour. HandleEvent limits the handler to events whose form type matches TypeEx.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingTimeBookingReport
{
    [EnableEvent("DORBEFEN_MorTrRpt")]
    class ManufacturingTimeBookingReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Rpt")
            {
                // GetDataTableRowIndex maps the visible grid row to its data-table row, so sorting
                // or grouping still resolves the right record.
                Grid Grd = itemEvent.CurrentForm.Items.Item("Rpt").Specific as Grid;
                DataTable DataTable = Grd.DataTable;
                if (itemEvent.ColUID == "DocNum")
                {
                    // The "Object" column picks the target form, and the "DocEntry" column value
                    // is the key that form opens on.
                    dynamic DocEntry = DataTable.GetValue("Object", Grd.GetDataTableRowIndex(itemEvent.Row)).Trim();
                    dynamic DocNum = DataTable.GetValue("DocEntry", Grd.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim();
                    if (DocEntry == "DORBEFEN_OperTimeRec")
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_86", DocNum, ObjectTypes.OperationTimeRecording);
                    }
                    else
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_87", DocNum, ObjectTypes.ManufacturingOperationEntry);
                    }
                    // Returning false in the bubble event keeps SAP from also running its own link
                    // handling for this press.
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "U_OprCode")
                {
                    string OprCode = DataTable.GetValue("U_OprCode", Grd.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim();
                    // The row's operation code is queried against @DORBEFEN_OOPR, and the returned
                    // string is the key the operation master-data form opens on.
                    string OprDocEnty = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OOPR", "Code", "U_OprCode", OprCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", OprDocEnty, ObjectTypes.Operation, false);
                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "U_RscCode")
                {
                    string RscCode = DataTable.GetValue("U_RscCode", Grd.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim();
                    // Same lookup as for operations, using @DORBEFEN_ORSC and the row's resource
                    // code.
                    string RscDocEnty = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>( "","@DORBEFEN_ORSC", "Code", "U_RscCode", RscCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", RscDocEnty, ObjectTypes.Resource, false);
                    SetBubbleEvent(false);
                }
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose FormTypeEx equals TypeEx reach this handler.
            bool dataMatch = itemEvent.FormTypeEx == TypeEx;
            return dataMatch;
        }
    }
}
