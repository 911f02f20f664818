/*
 * Helpers for the pick receipt form. One checks whether a serial/batch row counts as empty under
 * an option read from the OADM table's SriUniqFld column. The other two use the pick receipt
 * stored for the form under "pOrderUdo", matching an item grid row to document lines by LineNum:
 * one creates a default bin allocation, the other writes a picked count into the grid.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Tools;
using System;
using System.Linq;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickReceiptHelper
    {
        [Log]
        public static bool CheckIfConcreteRowIsEmptyConsideringOptionInGeneralSettings(SAPbouiCOM.DataTable dtSerials, int row, bool getOptionFromDb = true, int option = 0)
        {
            // An empty table reports the row as not empty, whatever row is passed.
            if (dtSerials.Rows.Count == 0)
                return false;
            if (getOptionFromDb)
            {
                // Reading from the database replaces any option the caller passed; an unparsable
                // value leaves option at 0, which takes the default branch.
                int.TryParse(QueryManager.ExecuteSimpleQuery<string>("", "OADM", "SriUniqFld"), out option);
            }
            switch (option)
            {
                // Handles 0, 1 and any value other than 2 to 4: the row is empty only when batch,
                // manual serial and internal serial are all blank.
                default:
                    {
                        string batchNum = dtSerials.GetValue("BatchId", row);
                        string manSerial = dtSerials.GetValue("ManSerial", row);
                        string intSerial = dtSerials.GetValue("IntSerial", row);
                        return String.IsNullOrEmpty(batchNum) && String.IsNullOrEmpty(manSerial) && String.IsNullOrEmpty(intSerial);
                    }
                case 2:
                    {
                        string manSerial = dtSerials.GetValue("ManSerial", row);
                        return String.IsNullOrEmpty(manSerial);
                    }

                case 3:
                    {
                        string intSerial = dtSerials.GetValue("IntSerial", row);
                        return String.IsNullOrEmpty(intSerial);
                    }
                case 4:
                    {
                        return String.IsNullOrEmpty(dtSerials.GetValue("BatchId", row));
                    }
            }
        }
        [Log]
        public static void CreateDefaultBinAllocationsForBatchItems(SAPbouiCOM.Form frm, int selectedRow)
        {
            SAPbouiCOM.DataTable dtBatchItms = frm.DataSources.DataTables.Item("dtPickItms");
            SAPbouiCOM.DataTable dtBatches = frm.DataSources.DataTables.Item("dtBatches");
            int itemLineNum = dtBatchItms.GetValue("LineNum", selectedRow);

            IPickReceipt pickReceipt = ((IPickReceipt)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo"));
            foreach (var item in pickReceipt.RequiredItems)
            {
                // Required items with a blank item code are skipped, and only the first item with
                // the matching line number gets an allocation.
                if (!string.IsNullOrEmpty(item.U_ItemCode) && item.U_LineNum == itemLineNum)
                {
                    item.CreateDefaultBinAllocation();
                    break;
                }
            }
        }
        [Log]
        public static void UpdatePickedQuantityForRow(Form frm, int rowIdx)
        {
            Grid grdItms = frm.Items.Item("grdItms").Specific;
            var dtItems = grdItms.DataTable;
            // At least one grid row must be selected, but the value is written to rowIdx, which
            // need not be that row.
            if (grdItms.Rows.SelectedRows != null && grdItms.Rows.SelectedRows.Count > 0)
            {
                IPickReceipt pickReceipt = ((IPickReceipt)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo"));
                int itemLineNum = dtItems.GetValue("LineNum", rowIdx);
                // Counts picked items that are filled and linked to this required line, e.g. three
                // filled of five linked items gives CreatedQty 3.
                int count = pickReceipt.PickedItems.Where(pi => (pi as PickReceiptPickedItems).IsRowFilled() && pi.U_ReqItmLn == itemLineNum).Count();
                dtItems.SetValue("CreatedQty", rowIdx, count);
            }
        }
    }

}
