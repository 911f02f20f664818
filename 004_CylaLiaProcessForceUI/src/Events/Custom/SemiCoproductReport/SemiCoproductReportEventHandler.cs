using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Grid = SAPbouiCOM.Grid;

namespace CylaLia.ProcessForce.UI.Events.Custom.SemiCoproductReport
{
    /// <summary>
    /// Event handler for the semi-product and co-product report form.
    /// </summary>
    [EnableEvent(FormType)]
    internal class SemiCoproductReportEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Must match FormTypeEx exactly, since HandleEvent filters on it.
        /// </summary>
        private const string FormType = "DORBEFEN_SemiRpt";

        /// <summary>
        /// Event called when a grid link is pressed, opening the linked bill of materials or production order.
        /// </summary>
        /// <param name="FormUID">Form unique identifier.</param>
        /// <param name="itemEvent">Item event object.</param>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The clicked item is cast to a Grid, so any link column on this form must belong to a
            // grid; another control type here throws an invalid cast.
            Grid grid = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
            DataTable dataTable = grid.DataTable;
            // Maps the visible row to its data table row, so values stay correct when the grid is
            // sorted or collapsed.
            var index = grid.GetDataTableRowIndex(itemEvent.Row);
            switch (itemEvent.ColUID)
            {
                case "U_ItemCode":

                    // Cancels the built-in link action so only the bill of materials opens.
                    SetBubbleEvent(false);

                    var itemCode = dataTable.GetValue("U_ItemCode", index);
                    var revision = dataTable.GetValue("U_Revision", index);
                    FormOpener.OpenBillOfMaterials(itemCode, revision);
                    break;

                case "DocNum":

                    // The link reads DocEntry rather than the displayed DocNum, so the data table
                    // must also carry a DocEntry column.
                    var docEntry = dataTable.GetValue("DocEntry", index);
                    FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), ObjectTypes.ProductionOrder);
                    SetBubbleEvent(false);
                    break;
            }
        }

        /// <summary>
        /// Handles the custom events.
        /// </summary>
        /// <param name="itemEvent">Item event object.</param>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == FormType;

        public SemiCoproductReportEventHandler() { }
    }
}
