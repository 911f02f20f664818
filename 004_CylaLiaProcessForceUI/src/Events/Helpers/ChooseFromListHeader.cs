/*
 * Copies the first item picked in a choose-from-list event into a single record of a form data
 * source, mapping four item fields onto four user fields.
 */
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    [Obsolete("You must use ChooseFromList class instead")]
    internal class ChooseFromListHeader
    {
        private ItemEvent itemEvent;
        private Form form;
        private DBDataSource dbDataSource;

        private DataTable dataTable;

        public ChooseFromListHeader(ItemEvent itemEvent, Form form, DBDataSource dbDataSource)
        {
            this.itemEvent = itemEvent;
            this.form = form;
            this.dbDataSource = dbDataSource;
            // The selection is read once here, and the cast inside throws InvalidCastException if
            // the event is not a choose-from-list event.
            dataTable = GetCFLDataSource(this.itemEvent);
        }

        private SAPbouiCOM.DataTable GetCFLDataSource(ItemEvent itemEvent)
        {
            IChooseFromListEvent CFLEvendEvent = (IChooseFromListEvent)itemEvent;
            return CFLEvendEvent.SelectedObjects;
        }

        public void UpdateUIElement()
        {

            try
            {
                // Clearing and then inserting at index 0 leaves one fresh record, so every
                // SetValue below writes to that record and no earlier rows remain.
                dbDataSource.Clear();
                dbDataSource.InsertRecord(0);
                // Only row 0 of the selection is read; any further picked rows are ignored.
                string itemCode = dataTable.GetValue("ItemCode", 0).ToString();
                string description = dataTable.GetValue("ItemName", 0).ToString();
                string inventoryUOM = dataTable.GetValue("InvntryUom", 0).ToString();
                string dfltWH = dataTable.GetValue("DfltWH", 0).ToString();

                dbDataSource.SetValue("U_ItemCode", 0, itemCode);
                dbDataSource.SetValue("U_Description", 0, description);
                dbDataSource.SetValue("U_InventoryUOM", 0, inventoryUOM);
                dbDataSource.SetValue("U_whsCode", 0, dfltWH);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
