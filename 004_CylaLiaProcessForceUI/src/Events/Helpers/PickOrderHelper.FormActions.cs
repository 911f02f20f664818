/*
 * Keeps a pick order form in step with the pick order object cached for that form under the key
 * "pOrderUdo" and the form's UniqueID, so that object must be stored before any of these helpers
 * run. One helper recomputes each required item's picked quantity from its batch or serial lines,
 * another opens the bill of materials for a selected grid row, and a third switches the form's
 * pane level.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.UI;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        public static void UpdatePickedQtyOnPickOrder(SAPbouiCOM.Form frm, UpdatePickItemsType type)
        {
            // A type of None leaves every required item untouched.
            if (type != UpdatePickItemsType.None)
            {
                var order = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder pOrder = order;
                foreach (var itm in pOrder.RequiredItems)
                {
                    // Only lines with an item code and a picked quantity of exactly zero are
                    // recomputed, so a line that already shows a nonzero quantity keeps it.
                    if (!string.IsNullOrEmpty(itm.U_ItemCode) && itm.U_PickedQty == 0)
                    {
                        string manageType = ItemUtils.GetItemManageType(string.Empty, itm.U_ItemCode);
                        if (manageType == "B")
                        {
                            // For a "B" item under SerialsOnly, this branch is skipped and the "S"
                            // test below fails, so the line stays at zero.
                            if (type == UpdatePickItemsType.All || type == UpdatePickItemsType.BatchesOnly)
                            {
                                var pickedItemsCountable = pOrder.PickedItems.Where(pi => pi.U_ReqItmLn == itm.U_LineNum).Where(pi => pi.U_Issued == "N");

                                itm.U_PickedQty = pickedItemsCountable.Sum(pi => pi.U_Quantity);
                                var pickQty = 0.0;
                                // The quantity that is finally kept is the total of the batch
                                // lines that have a batch number and are not locked. For example,
                                // batches of 5, 3 (locked) and 2 give 7.
                                for (var idx = 0; idx < itm.BatchNumbers.Count; idx++)
                                {
                                    itm.BatchNumbers.SetCurrentLine(idx);
                                    if (string.IsNullOrEmpty(itm.BatchNumbers.BatchNumber)
                                        || itm.BatchNumbers.Locked)
                                    {
                                        continue;
                                    }
                                    pickQty += itm.BatchNumbers.Quantity;
                                }
                                itm.U_PickedQty = pickQty;
                                // Moves on to the next required item without reaching the serial
                                // check.
                                continue;
                            }
                        }
                        if (manageType == "S")
                        {
                            if (type == UpdatePickItemsType.All || type == UpdatePickItemsType.SerialsOnly)
                            {
                                var pickQty = 0.0;

                                for (var idx = 0; idx < itm.SerialNumbers.Count; idx++)
                                {
                                    itm.SerialNumbers.SetCurrentLine(idx);
                                    // A serial line is ignored only when all three identifiers are
                                    // empty.
                                    if ((string.IsNullOrEmpty(itm.SerialNumbers.BatchID)
                                        && string.IsNullOrEmpty(itm.SerialNumbers.InterialSerialNumber)
                                        && string.IsNullOrEmpty(itm.SerialNumbers.manufacturerSerialNumber)))
                                    {
                                        continue;
                                    }
                                    // Each filled, unlocked serial line counts as one unit, so
                                    // three such lines give a picked quantity of 3.
                                    if (!itm.SerialNumbers.Locked)
                                    {
                                        pickQty++;
                                    }
                                }
                                itm.U_PickedQty = pickQty;
                            }
                        }
                    }
                }
            }
        }

        public static void SetPickQtyEditable(SAPbouiCOM.Form frm, bool freeze = true)
        {
        }

        public static bool OpenBom(SAPbouiCOM.Form frm, int selectedRow)
        {
            var dt = frm.DataSources.DataTables.Item("dtPickItms");
            // The grid row index is mapped to the required item through the LineNum column of the
            // dtPickItms data table.
            int lnNumber = dt.GetValue("LineNum", selectedRow);

            bool bomExists = false;

            CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder pOrder = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
            foreach (var ract in pOrder.RequiredItems)
            {
                if (ract.U_LineNum == lnNumber)
                {
                    // The revision is read from @DORBEFEN_MOR3 using the required item's base
                    // entry and base line number.
                    var revision = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_MOR3", "U_Revision",
                                new string[] { "DocEntry", "U_LineNum" },
                                new object[] { ract.U_BaseEntry, ract.U_BaseLineNo });

                    // With no revision, the method returns false and opens nothing.
                    if (string.IsNullOrEmpty(revision))
                        break;

                    bomExists = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.BillOfMaterialExists(string.Empty, ract.U_ItemCode, revision);

                    if (!bomExists)
                        break;

                    // The form is opened only after the existence check succeeds, so a true result
                    // means the form was opened.
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenBillOfMaterials(ract.U_ItemCode, revision);
                    break;
                }
            }
            // Stays false when no required item has the row's line number.
            return bomExists;
        }

        public static void SetBatchSelectorPaneLevel(SAPbouiCOM.Form frm, int paneLevel)
        {
            // The pane level decides which items on the form are shown.
            frm.PaneLevel = paneLevel;
        }
    }
}
