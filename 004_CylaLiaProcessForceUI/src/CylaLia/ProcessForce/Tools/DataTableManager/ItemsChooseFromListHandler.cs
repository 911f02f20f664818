/*
 * Copies the rows chosen in a choose-from-list into a form's item table through a new
 * DataTableManager built from the form id. The first chosen row may overwrite the item line the
 * event points to, and then that line's batches and serial numbers are deleted first; every other
 * chosen row becomes a new item line. Failed creates or updates only show a status bar message,
 * and the loop goes on. Any exception is rethrown as ChooseFromListHandlerException.
 */
using CylaLia.Core.Logging;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.DataTableManager
{
    internal class ItemsChooseFromListHandler
    {
        /// <summary>
        /// Returns true when the loop ends; it never returns false, because a failure throws
        /// instead.
        /// </summary>
        public static bool Handle(string FormUID, DataTable dataTable, CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                DataTableManager dtManager = new DataTableManager(FormUID);

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    // When the item table is empty, each chosen code is added as a new line at
                    // index itemEvent.Row - 1 + i.
                    if (dtManager.Items.Rows.Count == 0)
                    {
                        string itemCode = dataTable.GetValue("ItemCode", i).TrimEnd();

                        if (!dtManager.CreateItemMasterData(itemEvent.Row - 1 + i, itemEvent.Row + i, itemCode))
                        {
                            Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_SapBoDocument_AddRowError");
                        }
                    }
                    else
                    {
                        // Only the first chosen row (i == 0) can replace an existing line, and
                        // only if its index is inside the table. Example: with itemEvent.Row 3,
                        // two chosen items and five lines, i = 0 updates index 2, and i = 1 falls
                        // to the create branch at index 3.
                        if (((itemEvent.Row - 1) + i) < dtManager.Items.Rows.Count && i == 0)
                        {
                            // The line's old batches and serial numbers are cleared before its
                            // item code changes, so they don't stay tied to the new item.
                            dtManager.DeleteBatches(dtManager.GetItemsLineNo(itemEvent.Row - 1));
                            dtManager.DeleteSerialNumbers(dtManager.GetItemsLineNo(itemEvent.Row - 1));

                            // The extra chosen rows are passed as dataTable.Rows.Count - 1 before
                            // any later row is created.
                            if (dataTable.Rows.Count > 1)
                            {
                                dtManager.RecalculateItemMasterData(itemEvent.Row, itemEvent.Row + 1, true, dataTable.Rows.Count - 1);
                            }

                            string itemCode = dataTable.GetValue("ItemCode", i).TrimEnd();
                            bool itemCodeUpdated = dtManager.UpdateItemMasterData("ItemCode", itemEvent.Row - 1 + i, itemCode);
                            // A replaced line gets quantity 1.0, and its management type and
                            // warehouse are looked up again from the new item code.
                            bool quantityUpdated = dtManager.UpdateItemMasterData("Quantity", itemEvent.Row - 1 + i, 1.0);
                            bool mngTypeisUpdated = dtManager.UpdateItemMasterData("MngType", itemEvent.Row - 1 + i, dtManager.GetManagementTypeValue(itemCode));
                            bool warehouseCodeUpdated = dtManager.UpdateItemMasterData("WhsCode", itemEvent.Row - 1 + i, dtManager.GetDefaultWarehouseCode(itemCode));

                            if (!itemCodeUpdated || !quantityUpdated || !mngTypeisUpdated || !warehouseCodeUpdated)
                            {
                                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_SapBoDocument_UpdateRowError");
                            }
                        }
                        else
                        {
                            string itemCode = dataTable.GetValue("ItemCode", i).TrimEnd();

                            if (!dtManager.CreateItemMasterData(itemEvent.Row - 1 + i, itemEvent.Row + i, itemCode))
                            {
                                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_SapBoDocument_AddRowError");
                            }
                        }
                    }
                }

                return true;
            }
            catch (System.Exception ex)
            {
                throw new ChooseFromListHandlerException("Handling of SAPbouiCOM.ChooseFromList object failed.", ex);
            }
        }
    }
}
