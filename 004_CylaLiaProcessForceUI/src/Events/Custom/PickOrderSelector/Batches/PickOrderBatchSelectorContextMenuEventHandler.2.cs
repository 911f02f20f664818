/*
 * Opens a report form for the batch the user right-clicked in the pick order batch selector.
 * OnMenuClickAfter takes the row from the end of the menu UID. It reads the batch from the
 * bin-level or the batch-level table, depending on which grid is shown. Then it loads the report
 * form and passes it the batch, the bin entry, and the item and warehouse of the selected item
 * row.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers.Classes;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderSelector.Batches;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    class PickOrderBatchSelectorContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenPickOrderBatchReport"))
            {
                int row = -1;
                // Takes the text after the last '|', so a UID ending in |F1|3 gives row 3; if that
                // text is not a number, TryParse sets row to 0.
                int.TryParse(menuEvent.MenuUID.Substring(menuEvent.MenuUID.LastIndexOf('|') + 1), out row);
                // A visible grdBtch means the bin view is showing, so the row indexes dtBinBat,
                // which alone is read for BinAbs.
                bool bins = menuEvent.CurrentForm.Items.Item("grdBtch").Visible;
                OpenAllocatedOnPickOrder(bins, menuEvent.CurrentForm, row);
            }
        }

        public void OpenAllocatedOnPickOrder(bool bins, SAPbouiCOM.Form form, int row)
        {
            SAPbouiCOM.DataTable dataTable = null;

            if (bins)
            {
                dataTable = form.DataSources.DataTables.Item("dtBinBat");
            }
            else
            {
                dataTable = form.DataSources.DataTables.Item("dtBatches");
            }

            string batch = dataTable.GetValue("Batch", row);
            // Stays -1 in the plain batch view and is passed to PopulateResults unchanged.
            int binAbsEntry = -1;
            if (bins)
            {
                binAbsEntry = dataTable.GetValue("BinAbs", row);
            }

            var dtItems = form.DataSources.DataTables.Item("dtPickItms");

            var grid = (SAPbouiCOM.Grid)form.Items.Item("grdItms").Specific;
            // Item and warehouse come from the first selected row of grdItms, not from the
            // right-clicked batch row.
            int rowPoritem = grid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            string poritem = grid.DataTable.GetValue("ItemCode", rowPoritem);
            string whsCode = grid.DataTable.GetValue("WhsCode", rowPoritem);

            var selectorBins = new PickOrderBatchSelectorOnPorReportForm(ConnectionHolder.Application);
            selectorBins.SetPathToFormXML("UI/Forms/Custom/PickOrderSelector/Batches/DORBEFEN_PickOrderBatchSelectorOnPorReportForm.xml");


            // The layout path is set first, and PopulateResults fills the form that LoadForm
            // returns.
            SAPbouiCOM.Form frm = selectorBins.LoadForm();
            selectorBins.PopulateResults(frm, poritem, whsCode, batch, binAbsEntry);
        }

        private void RemoveContextMenuItem(string contextMenuID, string contextMenuItemID)
        {
            SAPbouiCOM.MenuItem item = ConnectionHolder.Application.Menus.Item(contextMenuID);
            // Checking Exists first means an absent entry is skipped rather than passed to
            // RemoveEx.
            if (item.SubMenus.Exists(contextMenuItemID))
            {
                item.SubMenus.RemoveEx(contextMenuItemID);
            }
        }
    }
}
