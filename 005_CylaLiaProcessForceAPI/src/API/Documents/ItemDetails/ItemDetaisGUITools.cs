using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    /// <summary>
    /// The item details screen's per-revision tabs: when another revision is chosen in a tab's
    /// revision combo, the tab's fields show that revision's values (its row of @DORBEFEN_IDT1).
    /// The way back (fields to the revision row) is the screen's own event handler.
    /// </summary>
    public static class ItemDetaisGUITools
    {
        /// <summary>
        /// Inventory tab: the revision chosen in "inrevcbx" gives the manage-by-warehouse box and
        /// the item-level maximum, minimum and required stock. Managed by warehouse, the item-level
        /// fields are locked and the warehouse grid's limit columns are shown and editable;
        /// otherwise the fields are open and those columns hidden.
        /// </summary>
        public static void SetInventoryData(Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            DBDataSource revisions = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT1");
            int row = RevisionRow(revisions, ((ComboBox)items.Item("inrevcbx").Specific).Value);
            if (row < 0)
            {
                return;
            }
            bool byWarehouse = revisions.GetValue("U_ManagInvByWhs", row).Trim() == "Y";
            ((CheckBox)items.Item("MibwCbx").Specific).Checked = byWarehouse;
            ((EditText)items.Item("invMaxTxt").Specific).Value = revisions.GetValue("U_MaxStock", row).Trim();
            ((EditText)items.Item("invMinTxt").Specific).Value = revisions.GetValue("U_MinStock", row).Trim();
            ((EditText)items.Item("invreqPur").Specific).Value = revisions.GetValue("U_ReqStock", row).Trim();

            // A focused item cannot be locked: the focus goes to the item code first.
            items.Item("idtItCTbx").Click();
            foreach (string uid in new[] { "invMaxTxt", "invMinTxt", "invreqPur" })
            {
                SAPbouiCOM.Item item = items.Item(uid);
                item.Enabled = !byWarehouse;
                item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, byWarehouse ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
            }
            SAPbouiCOM.Grid warehouses = (SAPbouiCOM.Grid)items.Item("invWhsMtx").Specific;
            foreach (string column in new[] { "U_MinStock", "U_ReqStock", "U_MaxStock" })
            {
                GridColumn gridColumn = warehouses.Columns.Item(column);
                gridColumn.Visible = byWarehouse;
                gridColumn.Editable = byWarehouse;
            }
        }

        /// <summary>
        /// Planning data tab: the revision chosen in "pldevcbx" gives the planning fields (the same
        /// fields and sources the screen writes back to the revision when one of them changes).
        /// </summary>
        public static void SetPlannigData(Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            DBDataSource revisions = form.DataSources.DBDataSources.Item("@DORBEFEN_IDT1");
            int row = RevisionRow(revisions, ((ComboBox)items.Item("pldevcbx").Specific).Value);
            if (row < 0)
            {
                return;
            }
            ((CheckBox)items.Item("pldFpDChx").Specific).Checked = revisions.GetValue("U_ForcePrimaryDemand", row).Trim() == "Y";
            ((CheckBox)items.Item("pldUiPChx").Specific).Checked = revisions.GetValue("U_UseItmPerPurchUnit", row).Trim() == "Y";
            UserDataSources sources = form.DataSources.UserDataSources;
            sources.Item("PlnMetUds").Value = revisions.GetValue("U_PlanningMethod", row).Trim();
            sources.Item("PrcMetUds").Value = revisions.GetValue("U_ProcurementMethod", row).Trim();
            sources.Item("ordIntUds").Value = revisions.GetValue("U_OrderInterval", row).Trim();
            sources.Item("LedTimUds").Value = revisions.GetValue("U_LeadTime", row).Trim();
            sources.Item("TolDayUds").Value = revisions.GetValue("U_ToleranceDays", row).Trim();
            sources.Item("ILeadTUds").Value = revisions.GetValue("U_ILeadTime", row).Trim();
            sources.Item("ILedTTUds").Value = revisions.GetValue("U_InternalLeadTimeTransfer", row).Trim();
            ((EditText)items.Item("pldOrMTxt").Specific).Value = revisions.GetValue("U_OrderMultiple", row).Trim();
            ((EditText)items.Item("pldMiQTxt").Specific).Value = revisions.GetValue("U_MinOrderQty", row).Trim();
            ((EditText)items.Item("pldMaQTxt").Specific).Value = revisions.GetValue("U_MaxOrderQty", row).Trim();
        }

        /// <summary>The row of the revision of that code; -1 when none.</summary>
        private static int RevisionRow(DBDataSource revisions, string code)
        {
            for (int row = 0; row < revisions.Size; row++)
            {
                if (revisions.GetValue("U_Code", row).Trim() == code)
                {
                    return row;
                }
            }
            return -1;
        }
    }
}
