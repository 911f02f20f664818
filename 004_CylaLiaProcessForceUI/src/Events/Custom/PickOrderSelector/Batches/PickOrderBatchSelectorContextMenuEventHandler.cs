/*
 * Opens a report when a report entry in the pick order batch selector's context menu is clicked.
 * The row index comes from the menu ID, and the data table depends on whether grdBtch is visible.
 * The item and warehouse come from the row selected in the item grid. All of these are passed to a
 * new report form.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    class PickOrderBatchSelectorContextMenuEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
          
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenPickOrderBatchReport"))
            {
                int row = -1;
                // The row index is the text after the last '|' in the menu ID, so "...Report|3"
                // gives row 3; if parsing fails, TryParse sets row to 0.
                Int32.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out row);

                // When grdBtch is visible, rows are read from dtBinBat instead of dtBatches.
                bool isBin = menuEvent.CurrentForm.Items.Item("grdBtch").Visible;

                OpenAllocatedOnPickOrder(isBin, menuEvent.CurrentForm, row);
            }
        }

        public void OpenAllocatedOnPickOrder(bool bins, SAPbouiCOM.Form form, int row)
        {
            var dataTable = bins ? form.DataSources.DataTables.Item("dtBinBat") : form.DataSources.DataTables.Item("dtBatches");

            string batch = dataTable.GetValue("Batch", row);

            // Stays -1 when bins is false and is passed on to the report as -1.
            int binAbs = -1;
            if (bins)
                binAbs = dataTable.GetValue("BinAbs", row);

            var pickItemsDataTable = form.DataSources.DataTables.Item("dtPickItms");

            var grid = (SAPbouiCOM.Grid)form.Items.Item("grdItms").Specific;
            // Only the first selected item row, in selection order, is used.
            int selectedRow = grid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            string itmCode = grid.DataTable.GetValue("ItemCode", selectedRow);
            string whsCode = grid.DataTable.GetValue("WhsCode", selectedRow);

            var reportForm = new PickOrderBatchSelectorOnPorReportForm(CylaLia.Core.Connection.ConnectionHolder.Application);
            reportForm.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");
            var form1 = reportForm.LoadForm(null);
            reportForm.PopulateResults(form1, itmCode, whsCode, batch, binAbs);
        }
    }
}
