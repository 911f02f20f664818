/*
 * Reacts to item events on the summary form whose type matches the DORBEFEN_MORS constant, as
 * checked in HandleEvent. Pressing "ok" closes the form. Clicking a link in the MorNum column of
 * the summaryDG grid finds that document's DocEntry by its DocNum, then opens the document form
 * and cancels the default link action.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSummary
{
    [EnableEvent(Utils.Constants.UID.DORBEFEN_MORS)]
    public class CloseManufacturingOrdersSummary : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("ok"))
            {
                itemEvent.CurrentForm.Close();
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.ItemUID.Equals("summaryDG")) return;
            if (!itemEvent.ColUID.Equals("MorNum")) return;

            var grid = (itemEvent.CurrentForm.Items.Item("summaryDG").Specific as Grid);
            // Maps the clicked grid row to its data table row, since the two can differ when the
            // grid is sorted or grouped.
            int rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
            dynamic val = grid.DataTable.Columns.Item("MorNum").Cells.Item(rowIndex).Value;
            string docNum = ConvertDynamicToString(val);

            // Reads DocEntry from @DORBEFEN_OMOR where DocNum equals the clicked value.
            int docEntry = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMOR", "DocEntry", "DocNum", (object)docNum);
            FormOpener.OpenDocumentForm(Utils.Constants.UID.DORBEFEN_6, docEntry.ToString(), ObjectTypes.orMOR);
            // Cancels the event so only the form opened above is shown.
            SetBubbleEvent(false);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals(Utils.Constants.UID.DORBEFEN_MORS);
        }

        private string ConvertDynamicToString(dynamic dynamic)
        {
            return dynamic.ToString();
        }
    }
}
