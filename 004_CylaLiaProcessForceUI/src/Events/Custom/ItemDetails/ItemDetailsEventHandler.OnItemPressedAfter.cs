/*
 * Reacts to a press on any item of the item details form by checking the pressed item's UID
 * against a series of independent if blocks, after first calling SwitchPanels. Checkbox cells in
 * four detail matrices stamp the company date into the row of their bound table. The two date
 * checkboxes exclude each other and enable their own date field. Traceability checkboxes rebind
 * "@DORBEFEN_OIDT" as MANAGED or PL_MANAGED. Other checkboxes set which fields are editable. A
 * press on the warehouse matrix totals its stock values into the selected revision. Most blocks
 * release the COM objects they fetch in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using SAPControls = SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.SystemObjects;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each block below tests ItemUID on its own with a plain if rather than else-if, so the
        /// order of the blocks decides the order of the updates when one UID matches more than one
        /// test.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var formMode = itemEvent.CurrentForm.Mode;
            // Runs for every press, before any UID check, whatever item was pressed.
            SwitchPanels(itemEvent);
            // These are the matrices whose checkbox cells start the update-date stamp below; the
            // switch that follows has one case for each entry.
            var MatrixId = new List<string> {
                "idtClsMtx",
                "idtGrpMtx",
                "idtPhMtx",
                "idtTxtMtx",
            };
            if (MatrixId.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Matrix eventMatrix = ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific;
                // Only clicks in a checkbox column qualify. Row 0 is excluded so that a click on
                // the column title does nothing; data rows start at 1.
                if (eventMatrix.Columns.Item(itemEvent.ColUID).Type == BoFormItemTypes.it_CHECK_BOX && itemEvent.Row != 0)
                {
                    // All four matrices are read through a cell in column "clsNamCol", so each one
                    // must have a column with that UID.
                    EditText Id = eventMatrix.GetCellSpecific("clsNamCol", itemEvent.Row);
                    var objProp = Id.Value;
                    var tableName = "";
                    // The Contains check above guarantees one case matches, so tableName is never
                    // left empty when it reaches DBDataSources.Item.
                    switch (itemEvent.ItemUID)
                    {
                        case "idtClsMtx":
                            {
                                tableName = "@DORBEFEN_IDT3";
                                break;
                            }

                        case "idtGrpMtx":
                            {
                                tableName = "@DORBEFEN_IDT5";
                                break;
                            }

                        case "idtTxtMtx":
                            {
                                tableName = "@DORBEFEN_IDT7";
                                break;
                            }

                        case "idtPhMtx":
                            {
                                tableName = "@DORBEFEN_IDT6";
                                break;
                            }
                    }
                    // The cell's value is copied into the user data source named by the cell's
                    // DataBind.Alias.
                    ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.UserDataSources.Item(Id.DataBind.Alias).Value = objProp;
                    DBDataSource ds = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item(tableName);
                    // Matrix rows are 1-based and data source offsets are 0-based, so row 3 maps
                    // to offset 2. GetLineData first copies the pressed row, including the new
                    // checkbox state, into the data source. Without that step, SetLineData would
                    // write the old values back over the click.
                    ds.Offset = itemEvent.Row - 1;
                    eventMatrix.GetLineData(itemEvent.Row);
                    // The company date is written as an eight-digit year-month-day string into
                    // U_UpdateDate of the same 0-based row.
                    ds.SetValue("U_UpdateDate", itemEvent.Row - 1, ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd"));
                    // The offset is set again so that SetLineData pushes exactly the row that was
                    // just stamped back into the matrix.
                    ds.Offset = itemEvent.Row - 1;
                    eventMatrix.SetLineData(itemEvent.Row);
                }
            }
            // Checking ConDateCbx clears ExpDateCbx, and it enables or disables wpcoEdt to match
            // its own state.
            if (itemEvent.ItemUID == "ConDateCbx")
            {
                Form visualForm = itemEvent.CurrentForm;
                Item dateItem = visualForm.Items.Item("wpcoEdt");
                CheckBox cDate = visualForm.Items.Item(itemEvent.ItemUID).Specific;
                CheckBox eDate = visualForm.Items.Item("ExpDateCbx").Specific;
                if (cDate.Checked)
                {
                    // Only the other checkbox is cleared here; this block does not touch the other
                    // checkbox's date field.
                    eDate.Checked = false;
                }
                // If setting Enabled or the editable attribute throws, the catch clicks
                // "idtItCTbx" and tries again. On that retry it flips Enabled from its current
                // value instead of copying the checkbox, then applies the attribute with the same
                // mode argument 1.
                try
                {
                    dateItem.Enabled = cDate.Checked;
                    // The editable attribute follows the Enabled value just set: true gives
                    // mvb_True and false gives mvb_False.
                    dateItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, dateItem.Enabled ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
                catch
                {
                    visualForm.Items.Item("idtItCTbx").Click(BoCellClickType.ct_Regular);
                    dateItem.Enabled = !dateItem.Enabled;
                    dateItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, dateItem.Enabled ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
            }
            // Mirror of the ConDateCbx block: checking ExpDateCbx clears ConDateCbx and makes
            // wpexEdt follow its own state.
            if (itemEvent.ItemUID == "ExpDateCbx")
            {
                Form visualForm = itemEvent.CurrentForm;
                Item dateItem = visualForm.Items.Item("wpexEdt");
                CheckBox eDate = visualForm.Items.Item(itemEvent.ItemUID).Specific;
                CheckBox cDate = visualForm.Items.Item("ConDateCbx").Specific;
                if (eDate.Checked)
                {
                    cDate.Checked = false;
                }
                // Same fallback as the ConDateCbx block: on failure it clicks idtItCTbx, flips
                // Enabled and reapplies the editable attribute.
                try
                {
                    dateItem.Enabled = eDate.Checked;
                    dateItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, dateItem.Enabled ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
                catch
                {
                    visualForm.Items.Item("idtItCTbx").Click(BoCellClickType.ct_Regular);
                    dateItem.Enabled = !dateItem.Enabled;
                    dateItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, dateItem.Enabled ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
            }
            // A checked box binds "@DORBEFEN_OIDT" with MANAGED and an unchecked one with
            // PL_MANAGED. The four blocks below use the same rule through their own binding
            // method.
            if (itemEvent.ItemUID == "HierCbx")
            {
                SAPControls.Form visualForm = itemEvent.CurrentForm;

                SAPControls.CheckBox optionCtrl = visualForm.Items.Item(itemEvent.ItemUID).Specific;

                if (optionCtrl.Checked)
                    BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.MANAGED, "@DORBEFEN_OIDT", visualForm);
                else
                    BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.PL_MANAGED, "@DORBEFEN_OIDT", visualForm);

            }
            if (itemEvent.ItemUID == "HserCbx")
            {
                SAPControls.Form visualForm = itemEvent.CurrentForm;

                SAPControls.CheckBox optionCtrl = visualForm.Items.Item(itemEvent.ItemUID).Specific;

                if (optionCtrl.Checked)
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.MANAGED, "@DORBEFEN_OIDT", visualForm);
                else
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.PL_MANAGED, "@DORBEFEN_OIDT", visualForm);
                // Refresh redraws the form after the serial binding changes.
                visualForm.Refresh();
            }
            if (itemEvent.ItemUID == "HbtcCbx")
            {
                SAPControls.Form visualForm = itemEvent.CurrentForm;

                SAPControls.CheckBox optionCtrl = visualForm.Items.Item(itemEvent.ItemUID).Specific;

                if (optionCtrl.Checked)
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.MANAGED, "@DORBEFEN_OIDT", visualForm);
                else
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.PL_MANAGED, "@DORBEFEN_OIDT", visualForm);
                visualForm.Refresh();
            }
            if (itemEvent.ItemUID == "HierQCbx")
            {
                SAPControls.Form visualForm = itemEvent.CurrentForm;

                SAPControls.CheckBox optionCtrl = visualForm.Items.Item(itemEvent.ItemUID).Specific;

                if (optionCtrl.Checked)
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.MANAGED, "@DORBEFEN_OIDT", visualForm);
                else
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.PL_MANAGED, "@DORBEFEN_OIDT", visualForm);
                visualForm.Refresh();
            }
            if (itemEvent.ItemUID == "HierSCbx")
            {
                SAPControls.Form visualForm = itemEvent.CurrentForm;

                SAPControls.CheckBox optionCtrl = visualForm.Items.Item(itemEvent.ItemUID).Specific;

                if (optionCtrl.Checked)
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.MANAGED, "@DORBEFEN_OIDT", visualForm);
                else
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.PL_MANAGED, "@DORBEFEN_OIDT", visualForm);
                visualForm.Refresh();
            }

            // The form stays frozen while the inventory fields and matrix are rewritten. The
            // finally unfreezes it even if the update throws, so the form is never left frozen.
            if (itemEvent.ItemUID == "MibwCbx")
            {
                var form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    UpdateInventoryTextBoxesAndMatrix(itemEvent.CurrentForm);
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            // Any item UID listed in planningDataTabControls brings the planning data tab back in
            // line with the form.
            if (planningDataTabControls.Contains(itemEvent.ItemUID))
            {
                SynchronizePanningDataTab(itemEvent.CurrentForm);
            }
            // Stock totals are recomputed only while MibwCbx is checked. Otherwise the block just
            // fetches and releases the COM objects.
            if (itemEvent.ItemUID == "invWhsMtx")
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var inventoryBetweenMinMaxItem = items.Item("MibwCbx");
                var inventoryBetweenMinMaxCheckbox = inventoryBetweenMinMaxItem.Specific as CheckBox;
                var mibEditBox = items.Item("invMaxTxt");
                var minibEditBox = items.Item("invMinTxt");
                var reqibEditBox = items.Item("invreqPur");

                EditText maxibTxt = mibEditBox.Specific;
                EditText minibTxt = minibEditBox.Specific;
                EditText reqbTxt = reqibEditBox.Specific;
                var datasources = form.DataSources;
                var dbds = datasources.DBDataSources;
                var revisionDs = dbds.Item("@DORBEFEN_IDT1");
                var revisionMatrix = items.Item("idtRevMtx").Specific as Matrix;
                var revisionCombobox = items.Item("inrevcbx").Specific as ComboBox;
                var invDatDt = datasources.DataTables.Item("InvDatDT");
                var invDatUds = dbds.Item("@DORBEFEN_IDT13");

                try
                {
                    if (inventoryBetweenMinMaxCheckbox.Checked)
                    {
                        var colNamesToCopy = new List<string> { "U_RevisionCode", "U_WhsCode" };
                        // Before the document is built from the form, only the U_RevisionCode and
                        // U_WhsCode columns are copied from data table "InvDatDT" into data source
                        // "@DORBEFEN_IDT13".
                        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(invDatDt, invDatUds, colNamesToCopy);

                        // Creates an item details document and fills it from the form's header,
                        // the "invWhsMtx" matrix and the "idtRevMtx" matrix, so the totals use
                        // what is on screen right now.
                        var header = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DefaultItemDetails) as IItemDetails;
                        (header as UIUDOBean).LoadFromForm(form, "header", "invWhsMtx", "idtRevMtx");
                        var invMinStock = 0.0;
                        var invMaxStock = 0.0;
                        var invReqStock = 0.0;
                        // Lines with an empty warehouse code are skipped. For lines (W1, min 5),
                        // (W2, min 3) and (no warehouse, min 9), the minimum total is 8.
                        foreach (var hc in header.InventoryLines.Where(p => !string.IsNullOrEmpty(p.U_WhsCode)))
                        {
                            invMinStock += hc.U_MinStock;
                            invMaxStock += hc.U_MaxStock;
                            invReqStock += hc.U_ReqStock;
                        }
                        // The totals are written through double.ToString with the invariant
                        // culture's number format.
                        form.DataSources.UserDataSources.Item("MinstoUds").Value = invMinStock.ToString(CultureInfo.InvariantCulture);
                        form.DataSources.UserDataSources.Item("MaxstoUds").Value = invMaxStock.ToString(CultureInfo.InvariantCulture);
                        form.DataSources.UserDataSources.Item("ReqstoUds").Value = invReqStock.ToString(CultureInfo.InvariantCulture);

                        // lineNum goes up for every revision, matched or not, so it stays equal to
                        // that revision's 0-based position. Writing to the right row depends on
                        // header.Revisions being in the same order as the rows of
                        // "@DORBEFEN_IDT1".
                        var lineNum = 0;
                        foreach (var rev in header.Revisions)
                        {
                            // Every revision whose code equals the combobox value gets the three
                            // totals. If none matches, nothing is written to the data source.
                            if (rev.U_Code == revisionCombobox.Value)
                            {
                                revisionDs.SetValue("U_ReqStock", lineNum, invReqStock.ToString(CultureInfo.InvariantCulture));
                                revisionDs.SetValue("U_MinStock", lineNum, invMinStock.ToString(CultureInfo.InvariantCulture));
                                revisionDs.SetValue("U_MaxStock", lineNum, invMaxStock.ToString(CultureInfo.InvariantCulture));
                            }
                            lineNum++;
                        }
                        // Reloads the revision matrix from its data source so the stock values
                        // just written show up in the grid.
                        revisionMatrix.LoadFromDataSourceEx(true);
                    }
                }
                finally
                {
                    // These releases run whether or not the checkbox was checked. The form object
                    // itself and the header document are not released in this block.
                    Memory.ReleaseComObject(revisionDs);
                    Memory.ReleaseComObject(revisionMatrix);
                    Memory.ReleaseComObject(revisionCombobox);
                    Memory.ReleaseComObject(dbds);
                    Memory.ReleaseComObject(datasources);
                    Memory.ReleaseComObject(invDatUds);
                    Memory.ReleaseComObject(invDatDt);
                    Memory.ReleaseComObject(maxibTxt);
                    Memory.ReleaseComObject(minibTxt);
                    Memory.ReleaseComObject(reqbTxt);
                    Memory.ReleaseComObject(mibEditBox);
                    Memory.ReleaseComObject(minibEditBox);
                    Memory.ReleaseComObject(reqibEditBox);
                    Memory.ReleaseComObject(inventoryBetweenMinMaxItem);
                    Memory.ReleaseComObject(inventoryBetweenMinMaxCheckbox);
                    Memory.ReleaseComObject(items);

                }
            }
            // BCrtecom is editable only while btchCrCbx is checked, with mode argument -1. The
            // inhFrmCbx block below uses the same rule when it is unchecked.
            if (itemEvent.ItemUID == "btchCrCbx")
            {
                Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                Items items = form.Items;
                Item btchCrectItem = items.Item("btchCrCbx");
                var btchCrectCB = btchCrectItem.Specific as CheckBox;
                Item bCrctItem = items.Item("BCrtecom");
                var bcrCrectCB = bCrctItem.Specific as ComboBox;
                try
                {
                    bCrctItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, btchCrectCB.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
                catch (Exception)
                {
                    // The exception propagates unchanged. The finally block still unfreezes the
                    // form and releases the five objects first.
                    throw;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(new object[] { bcrCrectCB, bCrctItem, btchCrectCB, btchCrectItem, items });
                }
            }
            // Checking inhFrmCbx locks both btchCrCbx and BCrtecom. Unchecking it unlocks
            // btchCrCbx, while BCrtecom again follows whether btchCrCbx is checked.
            if (itemEvent.ItemUID == "inhFrmCbx")
            {
                Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                Items items = form.Items;
                Item inhFrmItem = form.Items.Item("inhFrmCbx");
                var inhFrmCB = inhFrmItem.Specific as CheckBox;

                Item btchItem = items.Item("btchCrCbx");
                var btchCrectCB = btchItem.Specific as CheckBox;

                Item bCrctItem = items.Item("BCrtecom");
                var bcrCrectCB = bCrctItem.Specific as ComboBox;
                try
                {
                    if (inhFrmCB.Checked)
                    {
                        btchItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        bCrctItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        btchItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        bCrctItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, btchCrectCB.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                    }
                }
                catch (Exception)
                {
                    // Rethrown as is, after the finally block has unfrozen the form and released
                    // the seven objects.
                    throw;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(new object[] { bcrCrectCB, bCrctItem, btchCrectCB, btchItem, inhFrmCB, inhFrmItem, items });
                }
            }
            // While InhDCDType is unchecked, DCDTypeCmb is editable and falls back to "AC" when
            // empty. DCDPLIdCmb is editable only when the selected type is "PL" or "PN".
            if (itemEvent.ItemUID == "InhDCDType")
            {
                var Form = itemEvent.CurrentForm;
                var Items = Form.Items;
                var InhDCDTypeItem = Items.Item("InhDCDType");
                var InhDCDTypeCheckbox = InhDCDTypeItem.Specific as CheckBox;
                var DCDTypeItem = Items.Item("DCDTypeCmb");
                var DCDTypeCombo = DCDTypeItem.Specific as SAPControls.ComboBox;
                var DCDPLIdItem = Items.Item("DCDPLIdCmb");
                var DCDPLIdCombo = DCDPLIdItem.Specific as SAPControls.ComboBox;
                try
                {
                    DCDTypeItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, !InhDCDTypeCheckbox.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                    if (!InhDCDTypeCheckbox.Checked && string.IsNullOrEmpty(DCDTypeCombo.Value))
                    {
                        // The default type is picked by its value. Because "AC" is neither "PL"
                        // nor "PN", this default leaves DCDPLIdCmb locked.
                        DCDTypeCombo.Select("AC", BoSearchKey.psk_ByValue);
                    }
                    // Selected can be null when nothing is chosen. The null-conditional then gives
                    // null, which matches neither "PL" nor "PN", so the PL id combo stays locked.
                    var sel = DCDTypeCombo.Selected?.Value;
                    DCDPLIdItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, !InhDCDTypeCheckbox.Checked && (sel == "PL" || sel == "PN") ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                    if (!InhDCDTypeCheckbox.Checked && string.IsNullOrEmpty(DCDPLIdCombo.Value))
                    {
                        // An empty PL id is set to the entry whose value is the empty string.
                        DCDPLIdCombo.Select("", BoSearchKey.psk_ByValue);
                    }
                }
                finally
                {
                    // Unlike the other blocks, this one also releases the Form object it got from
                    // the event.
                    Memory.ReleaseComObject(DCDPLIdCombo);
                    Memory.ReleaseComObject(DCDPLIdItem);
                    Memory.ReleaseComObject(DCDTypeCombo);
                    Memory.ReleaseComObject(DCDTypeItem);
                    Memory.ReleaseComObject(InhDCDTypeCheckbox);
                    Memory.ReleaseComObject(InhDCDTypeItem);
                    Memory.ReleaseComObject(Items);
                    Memory.ReleaseComObject(Form);
                }
            }
        }
    }
}
