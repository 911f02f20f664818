/*
 * Handles combo selections on the item details form. The ExpEval combo makes the template field
 * editable, and the OgnDftCbx combo marks the form for update. The inrevcbx and pldevcbx combos
 * copy the InvDatDT table into a DB data source, load the form into an ItemDetails document and
 * show the chosen revision's description; inrevcbx also refreshes the stock fields and rebuilds
 * the warehouse table. Planning-tab controls trigger synchronization, and DCDTypeCmb controls the
 * price list combo. FillDynamiclyGrid adds warehouse names and quantities to the table's XML rows,
 * reading RevisionProp and ItemCodeProp, which inrevcbx sets first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.ItemDetails;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The first if/else-if chain picks at most one branch by ItemUID. The planning-tab and
        /// DCDTypeCmb checks after it run on their own, so they apply whatever matched above.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "ExpEval" && itemEvent.ItemChanged)
            {
                var ds = itemEvent.CurrentForm.DataSources;
                var header = ds.DBDataSources.Item("@DORBEFEN_OIDT");
                // U_ExpTyp is trimmed, so a padded value still compares. The comparison ignores
                // case, so "q" counts as Q.
                var expTyp = header.GetValue("U_ExpTyp", 0).Trim();
                try
                {
                    // Freezing stops redraws while several items change; the finally block always
                    // unfreezes, even on an exception.
                    itemEvent.CurrentForm.Freeze(true);
                    if (!expTyp.Equals("Q", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For any type other than Q, the template value is cleared so a stale
                        // template is not kept, and the field is locked.
                        header.SetValue("U_ExpTmpl", 0, string.Empty);
                        itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                        itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = false;
                    }
                    else
                    {
                        itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = true;
                        itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                    // Only the data source wrappers taken in this branch are released; the form is
                    // not.
                    header.ReleaseComObject();
                    ds.ReleaseComObject();
                }
            }
            else if (itemEvent.ItemUID == "OgnDftCbx")
            {
                if (itemEvent.ItemChanged)
                {
                    // A new record stays in add mode; any other mode becomes update mode, so the
                    // change can be saved.
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            else if (itemEvent.ItemUID == "inrevcbx" || itemEvent.ItemUID == "pldevcbx")
            {
                if (itemEvent.ItemChanged)
                {
                    // Both revision combos share the same steps. Each maps to its own name text
                    // box: inrevcbx to inrvnedt, pldevcbx to pldvnedt.
                    var comboUID = string.Empty;
                    var txtUID = string.Empty;
                    if (itemEvent.ItemUID == "inrevcbx")
                    {
                        comboUID = "inrevcbx";
                        txtUID = "inrvnedt";
                    }
                    else
                    {
                        comboUID = "pldevcbx";
                        txtUID = "pldvnedt";
                    }
                    var form = itemEvent.CurrentForm;
                    var formMode = form.Mode;
                    var items = form.Items;
                    var revisionNameTextBoxItem = items.Item(txtUID);
                    var revisionNameTextBox = revisionNameTextBoxItem.Specific as EditText;
                    var revesionCodeComboItem = items.Item(comboUID);
                    var revCodeCombo = revesionCodeComboItem.Specific as ComboBox;
                    var cehckBoxItem = items.Item("MibwCbx");
                    var interactiveWarehouse = cehckBoxItem.Specific as CheckBox;
                    var maxEditItem = items.Item("invMaxTxt");
                    var minItem = items.Item("invMinTxt");
                    var reqPurItem = items.Item("invreqPur");
                    var maxEdit = maxEditItem.Specific as EditText;
                    var minEdit = minItem.Specific as EditText;
                    var reqPurEdit = reqPurItem.Specific as EditText;
                    var ds = form.DataSources;
                    var DBdataSources = ds.DBDataSources;
                    var datatable = ds.DataTables.Item("InvDatDT");
                    var headerDBds = DBdataSources.Item("@DORBEFEN_IDT13");

                    try
                    {
                        form.Freeze(true);
                        // Starts from an empty document. The U_RevisionCode and U_WhsCode columns
                        // of InvDatDT are copied into @DORBEFEN_IDT13 first, so LoadFromForm reads
                        // the current table rows along with the header and the two matrices.
                        var iitemDetail = ItemDetails.CreateDocument(string.Empty);
                        var colonList = new List<string>() { "U_RevisionCode", "U_WhsCode" };
                        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(datatable, headerDBds, colonList);
                        ((UIUDOBean)iitemDetail).LoadFromForm(form, "header", "idtRevMtx", "invWhsMtx");
                        // First() throws InvalidOperationException if no revision's U_Code equals
                        // the combo value. The same lookup is repeated for each field below.
                        revisionNameTextBox.Value = iitemDetail.Revisions.Where(r => r.U_Code == revCodeCombo.Value).First().U_Description;
                        // Only the inventory revision combo refreshes the stock fields and the
                        // warehouse table; pldevcbx only updates the name.
                        if (itemEvent.ItemUID == "inrevcbx")
                        {
                            // The checkbox is ticked only when the revision's U_ManagInvByWhs is
                            // YesNoType.Yes; any other value unticks it.
                            interactiveWarehouse.Checked = iitemDetail.Revisions.Where(r => r.U_Code == revCodeCombo.Value).First().U_ManagInvByWhs == YesNoType.Yes;
                            maxEdit.Value = iitemDetail.Revisions.Where(r => r.U_Code == revCodeCombo.Value).First().U_MaxStock.ToString();
                            minEdit.Value = iitemDetail.Revisions.Where(r => r.U_Code == revCodeCombo.Value).First().U_MinStock.ToString();
                            reqPurEdit.Value = iitemDetail.Revisions.Where(r => r.U_Code == revCodeCombo.Value).First().U_ReqStock.ToString();
                            // This unbound value maps U_RevisionCode to the selected revision code
                            // and goes to the copy below with the row callback.
                            Dictionary<string, string> unBoundDate = new() { { "U_RevisionCode", iitemDetail.Revisions.Where(r => r.U_Code == revCodeCombo.Value).First().U_Code } };
                            // The table is emptied before it is refilled from @DORBEFEN_IDT13.
                            datatable.Rows.Clear();
                            // These must be set before the copy because FillDynamiclyGrid reads
                            // them to fetch quantities for this item and revision.
                            RevisionProp = revCodeCombo.Value;
                            ItemCodeProp = iitemDetail.U_ItemCode;
                            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(datatable, headerDBds, unBoundDate, FillDynamiclyGrid);
                        }
                    }
                    finally
                    {
                        // The finally block unfreezes the form and releases each COM wrapper taken
                        // above, whether or not an exception occurred.
                        form.Freeze(false);
                        headerDBds.ReleaseComObject();
                        datatable.ReleaseComObject();
                        DBdataSources.ReleaseComObject();
                        ds.ReleaseComObject();
                        interactiveWarehouse.ReleaseComObject();
                        cehckBoxItem.ReleaseComObject();
                        reqPurEdit.ReleaseComObject();
                        minEdit.ReleaseComObject();
                        maxEdit.ReleaseComObject();
                        reqPurItem.ReleaseComObject();
                        minItem.ReleaseComObject();
                        maxEditItem.ReleaseComObject();
                        revCodeCombo.ReleaseComObject();
                        revesionCodeComboItem.ReleaseComObject();
                        revisionNameTextBox.ReleaseComObject();
                        revisionNameTextBoxItem.ReleaseComObject();
                        items.ReleaseComObject();
                    }
                }


            }
            // This runs independently of the branches above, for any control listed in
            // planningDataTabControls.
            if (planningDataTabControls.Contains(itemEvent.ItemUID))
            {
                SynchronizePanningDataTab(itemEvent.CurrentForm);
            }
            if (itemEvent.ItemUID == "DCDTypeCmb")
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var plIdCmbItem = items.Item("DCDPLIdCmb");
                var plIdCmb = plIdCmbItem.Specific as ComboBox;
                var creationDateEditItem = items.Item("idtRmkTbx");
                try
                {
                    form.Freeze(true);
                    // Only the header is loaded, to read U_DfltCostType.
                    var header = (IItemDetails)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idt_ItemDetails);
                    ((UIUDOBean)header).LoadFromForm(form);
                    // For cost types PL and PN, the price list combo stays editable; for any other
                    // type it is cleared and locked.
                    if (header.U_DfltCostType == "PL" || header.U_DfltCostType == "PN")
                    {
                        plIdCmbItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    }
                    else
                    {
                        // Selecting the empty value clears the combo. Clicking idtRmkTbx then
                        // moves focus off the combo before it is made non-editable.
                        plIdCmb.Select(string.Empty, BoSearchKey.psk_ByValue);
                        creationDateEditItem.Click();
                        plIdCmbItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    }
                }
                finally
                {
                    form.Freeze(false);
                    creationDateEditItem.ReleaseComObject();
                    plIdCmb.ReleaseComObject();
                    plIdCmbItem.ReleaseComObject();
                    items.ReleaseComObject();
                    // Unlike the other branches, this one also releases the form wrapper.
                    form.ReleaseComObject();
                }
            }

        }

        /// <summary>
        /// Edits the Row elements of the table's XML in place. It adds the warehouse name and five
        /// quantity cells to each row, matched on the row's U_WhsCode cell.
        /// </summary>
        internal void FillDynamiclyGrid(ref XDocument dt)
        {
            // Maps each OWHS warehouse code to its name. Add throws ArgumentException on a
            // repeated code.
            Dictionary<string, string> whsCodeToWhsName = new();
            QueryManager queryManager = new() { SimpleTableName = "OWHS" };
            queryManager.SetSimpleResultFields(new string[] { "WhsCode", "WhsName" });
            using (var rs = queryManager.ExecuteSimpleParameters(string.Empty))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    whsCodeToWhsName.Add(rs.Fields.Item("WhsCode").Value, rs.Fields.Item("WhsName").Value);
                    rs.MoveNext();
                }
            }
            var itemDetails = new ItemDetailsBaseQuerties();
            List<Tuple<string, double, double, double, double>> warehouseToQunaityList = new();
            // Quantities are queried only when both the item code and revision are set; otherwise
            // the list stays empty and every row gets zeros.
            if (!string.IsNullOrEmpty(ItemCodeProp) && !string.IsNullOrEmpty(RevisionProp))
            {
                using (var rs = itemDetails.GetWarehouseQuantitiesForItem(string.Empty, ItemCodeProp, RevisionProp))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        // Holds, in order: warehouse code, InStock, Commited, Ordered, OnPick.
                        var tuple = new Tuple<string, double, double, double, double>(
                            rs.Fields.Item("WhsCode").Value,
                            rs.Fields.Item("InStock").Value,
                            rs.Fields.Item("Commited").Value,
                            rs.Fields.Item("Ordered").Value,
                            rs.Fields.Item("OnPick").Value);
                        warehouseToQunaityList.Add(tuple);
                        rs.MoveNext();
                    }
                }
            }
            foreach (var row in dt.Descendants("Row"))
            {
                // If a row has no U_WhsCode cell, FirstOrDefault returns null and the Element call
                // throws NullReferenceException.
                var whsCode = row.Descendants("Cell").FirstOrDefault(p => p.Element("ColumnUid").Value == "U_WhsCode").Element("Value").Value;
                // The indexer throws KeyNotFoundException for a code missing from OWHS, and an
                // empty name is not written.
                var whsName = whsCodeToWhsName[whsCode];
                if (!string.IsNullOrEmpty(whsName))
                    DataTableDbDataSourceTools.SetCellValue(row, "InvWhsNmDs", whsName);
                // Warehouse codes are matched ignoring case, and the first match wins.
                var tuple = warehouseToQunaityList.Where(q => q.Item1.Equals(whsCode, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (tuple != null)
                {
                    DataTableDbDataSourceTools.SetCellValue(row, "OnHandCol", tuple.Item2.ToString());
                    // Available is in stock minus committed. For example, 100 in stock and 30
                    // committed gives 70. ToString uses the current culture.
                    DataTableDbDataSourceTools.SetCellValue(row, "AvailCol", (tuple.Item2 - tuple.Item3).ToString());
                    DataTableDbDataSourceTools.SetCellValue(row, "OrderCol", tuple.Item4.ToString());
                    DataTableDbDataSourceTools.SetCellValue(row, "CommitCol", tuple.Item3.ToString());
                    DataTableDbDataSourceTools.SetCellValue(row, "ComPorCol", tuple.Item5.ToString());
                }
                else
                {
                    // A warehouse with no quantity record gets "0.0" in all five columns.
                    DataTableDbDataSourceTools.SetCellValue(row, "OnHandCol", "0.0");
                    DataTableDbDataSourceTools.SetCellValue(row, "AvailCol", "0.0");
                    DataTableDbDataSourceTools.SetCellValue(row, "OrderCol", "0.0");
                    DataTableDbDataSourceTools.SetCellValue(row, "CommitCol", "0.0");
                    DataTableDbDataSourceTools.SetCellValue(row, "ComPorCol", "0.0");
                }
            }
        }
    }
}
