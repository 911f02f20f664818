/*
 * Handles presses on controls of the item-details form after the client has processed them, with
 * SwitchPanels running first and then independent UID checks, so each press runs the block or
 * blocks matching its UID. Check box clicks in the four detail matrices copy the row's name into a
 * user data source and stamp the row's update date through the matching DB data source. The two
 * date check boxes exclude each other and toggle their edit fields, and the traceability check
 * boxes bind or unbind fields of @DORBEFEN_OIDT. The cost-type and price-list blocks load the form
 * into an item-details document and set editability from its values, releasing COM wrappers in
 * finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        #region OnItemPressedAfter

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            BoFormMode mode = itemEvent.CurrentForm.Mode;
            // Runs for every pressed item, before any of the UID checks below.
            this.SwitchPanels(itemEvent);
            // All four matrices share one path, differing only in the DB data source they write
            // to.
            if ((new List<string>()
            {
                "idtClsMtx",
                "idtGrpMtx",
                "idtPhMtx",
                "idtTxtMtx"
            }).Contains(itemEvent.ItemUID))
            {
                Matrix specific1 = ConnectionHolder.Application.Forms.Item(FormUID).Items.Item(itemEvent.ItemUID).Specific;
                // Only check box columns on data rows are handled; row 0 is the column header, so
                // header clicks are skipped.
                if (specific1.Columns.Item(itemEvent.ColUID).Type == BoFormItemTypes.it_CHECK_BOX && itemEvent.Row != 0)
                {
                    // Every one of the four matrices is read through the same column UID, so each
                    // must contain a clsNamCol column.
                    EditText specific2 = specific1.GetCellSpecific("clsNamCol", itemEvent.Row);
                    string vString = specific2.Value;
                    string str = "";
                    // Picks the DB data source bound to the pressed matrix; since only the four
                    // listed UIDs reach here, str is always set.
                    switch (itemEvent.ItemUID)
                    {
                        case "idtClsMtx":
                            str = "@DORBEFEN_IDT3";
                            break;
                        case "idtGrpMtx":
                            str = "@DORBEFEN_IDT5";
                            break;
                        case "idtTxtMtx":
                            str = "@DORBEFEN_IDT7";
                            break;
                        case "idtPhMtx":
                            str = "@DORBEFEN_IDT6";
                            break;
                    }
                    // Writes the row's name text into the user data source the cell is bound to,
                    // found through the cell's DataBind alias.
                    ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.UserDataSources.Item(specific2.DataBind.Alias).Value = vString;
                    DBDataSource dbDataSource = ConnectionHolder.Application.Forms.Item(itemEvent.FormUID).DataSources.DBDataSources.Item(str);
                    // Matrix rows are 1-based and data source offsets 0-based, so row 3 maps to
                    // offset 2; GetLineData then copies that matrix row, including the check box
                    // just toggled, into the data source before the date is written.
                    dbDataSource.Offset = itemEvent.Row - 1;
                    specific1.GetLineData(itemEvent.Row);
                    DBDataSource dataSource = dbDataSource;
                    string valueColumn = "U_UpdateDate";
                    int row = itemEvent.Row - 1;
                    // The company date, not the local clock, is stored as an eight-digit yyyyMMdd
                    // string in U_UpdateDate of the same 0-based record.
                    DateTime dateTime = ConnectionHolder.GetCompanyDate("");
                    string str1 = dateTime.ToString("yyyyMMdd");
                    dataSource.SetValue(valueColumn, row, str1);
                    // SetLineData copies the updated record back into the matrix row, so the new
                    // update date is shown and the row's edits are not overwritten by stale data.
                    dbDataSource.Offset = itemEvent.Row - 1;
                    specific1.SetLineData(itemEvent.Row);
                }
            }
            // ConDateCbx and ExpDateCbx exclude each other: checking one clears the other, and
            // each enables only its own date field (wpcoEdt or wpexEdt).
            if (itemEvent.ItemUID == "ConDateCbx")
            {
                Form currentForm = itemEvent.CurrentForm;
                Item obj = currentForm.Items.Item("wpcoEdt");
                CheckBox conDateCheckBox = (CheckBox)currentForm.Items.Item(itemEvent.ItemUID).Specific;
                CheckBox expDateCheckBox = (CheckBox)currentForm.Items.Item("ExpDateCbx").Specific;
                if (conDateCheckBox.Checked)
                    expDateCheckBox.Checked = false;
                try
                {
                    // The field's editability attribute is set to match its new Enabled state.
                    obj.Enabled = conDateCheckBox.Checked;
                    obj.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, !obj.Enabled ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                }
                catch
                {
                    // When the first attempt throws, focus is moved to idtItCTbx and the field's
                    // enabled state is flipped from whatever it currently is, then the attribute
                    // is set again.
                    currentForm.Items.Item("idtItCTbx").Click(BoCellClickType.ct_Regular);
                    obj.Enabled = !obj.Enabled;
                    obj.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, !obj.Enabled ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                }
            }
            if (itemEvent.ItemUID == "ExpDateCbx")
            {
                Form currentForm = itemEvent.CurrentForm;
                Item obj = currentForm.Items.Item("wpexEdt");
                CheckBox expDateCheckBox = (CheckBox)currentForm.Items.Item(itemEvent.ItemUID).Specific;
                CheckBox conDateCheckBox = (CheckBox)currentForm.Items.Item("ConDateCbx").Specific;
                if (expDateCheckBox.Checked)
                    conDateCheckBox.Checked = false;
                try
                {
                    // Same handling as for ConDateCbx, applied to the expiry date field wpexEdt.
                    obj.Enabled = expDateCheckBox.Checked;
                    obj.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, !obj.Enabled ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                }
                catch
                {
                    currentForm.Items.Item("idtItCTbx").Click(BoCellClickType.ct_Regular);
                    obj.Enabled = !obj.Enabled;
                    obj.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, !obj.Enabled ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                }
            }
            #region Handle binding in batch traceability tab
            if (itemEvent.ItemUID == "HierCbx")
            {
                var frm = itemEvent.CurrentForm;
                // Every traceability check box binds its fields to @DORBEFEN_OIDT when checked and
                // unbinds them when cleared.
                if (((CheckBox)frm.Items.Item(itemEvent.ItemUID).Specific).Checked)
                    BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT", frm);
                else
                    BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.UnBind, "@DORBEFEN_OIDT", frm);
            }

            if (itemEvent.ItemUID == "HserCbx")
            {
                var frm = itemEvent.CurrentForm;
                // The serial, batch, queue and status check boxes each call their own helper
                // method and then refresh the form so the rebound fields are redrawn.
                if (((CheckBox)frm.Items.Item(itemEvent.ItemUID).Specific).Checked)
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT", frm);
                else
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.UnBind, "@DORBEFEN_OIDT", frm);
                frm.Refresh();
            }
            if (itemEvent.ItemUID == "HbtcCbx")
            {
                var frm = itemEvent.CurrentForm;
                if (((CheckBox)frm.Items.Item(itemEvent.ItemUID).Specific).Checked)
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT", frm);
                else
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.UnBind, "@DORBEFEN_OIDT", frm);
                frm.Refresh();
            }

            if (itemEvent.ItemUID == "HierQCbx")
            {
                var frm = itemEvent.CurrentForm;
                if (((CheckBox)frm.Items.Item(itemEvent.ItemUID).Specific).Checked)
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT", frm);
                else
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.UnBind, "@DORBEFEN_OIDT", frm);
                frm.Refresh();
            }

            if (itemEvent.ItemUID == "HierSCbx")
            {
                var frm = itemEvent.CurrentForm;
                if (((CheckBox)frm.Items.Item(itemEvent.ItemUID).Specific).Checked)
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.Bind, "@DORBEFEN_OIDT", frm);
                else
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.UnBind, "@DORBEFEN_OIDT", frm);
                frm.Refresh();
            }

            #endregion

            #region Item Group

            if (itemEvent.ItemUID == "MibwCbx")
            {
                var frm = itemEvent.CurrentForm;

                // Freezing stops redraws while inventory text boxes and the matrix are rewritten;
                // the finally block unfreezes even if the update throws, which would otherwise
                // leave the form frozen.
                frm.Freeze(true);

                try
                {
                    UpdateInventoryTextBoxesAndMatrix(itemEvent.CurrentForm);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }

            // Any control listed in planningDataTabControls triggers a full resync of the planning
            // data tab.
            if (planningDataTabControls.Contains(itemEvent.ItemUID))
            {

                SynchronizePanningDataTab(itemEvent.CurrentForm);
            }

            // BCrtecom is made editable in every form mode (-1) exactly when btchCrCbx is checked.
            if (itemEvent.ItemUID == "btchCrCbx")
            {
                Form frm = itemEvent.CurrentForm;
                frm.Freeze(true);
                Items items = frm.Items;
                Item item = items.Item("btchCrCbx");
                CheckBox itemSpecific1 = item.Specific;
                Item newTabItem = items.Item("BCrtecom");

                ComboBox specific = newTabItem.Specific;
                try
                {
                    newTabItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, itemSpecific1.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                }
                catch (Exception)
                {
                    // The exception is rethrown unchanged; the finally block still unfreezes the
                    // form and releases the five COM wrappers.
                    throw;
                }
                finally
                {
                    frm.Freeze(false);
                    Memory.ReleaseComObject(new object[] { specific, newTabItem, itemSpecific1, item, items });
                }
            }


            #endregion

            #region Inherited Data

            if (itemEvent.ItemUID == "inhFrmCbx")
            {
                Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                //Batch creation tab
                Items items = form.Items;
                Item inhFrmCbxItem1 = items.Item(itemEvent.ItemUID);
                // Read with as, so a non-check-box item yields null and the access inside try
                // throws; the finally block still releases the wrappers and unfreezes the form.
                CheckBox inhFrmCbxCheckBoxItem = inhFrmCbxItem1.Specific as CheckBox;
                try
                {
                    // Passes the check box state so the helper binds or unbinds the batch-creation
                    // fields against @DORBEFEN_OIDT in one call.
                    CylaLia.ProcessForce.API.UI.BatchTreacebility.BatchTreacebilityBindingHelper
                        .BindBatchCreationByMORStatus(inhFrmCbxCheckBoxItem.Checked,
                            "@DORBEFEN_OIDT", form);
                    form.Refresh();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    Memory.ReleaseComObject(new object[] { inhFrmCbxCheckBoxItem, inhFrmCbxItem1, items });
                    form.Freeze(false);
                }
            }

            #endregion

            #region Default Price List - CT / GL selected

            // Either price-list option (CT or GL) re-evaluates the price-list combo after the
            // press.
            if (itemEvent.ItemUID == "PrLstCT" || itemEvent.ItemUID == "PrLstGL")
            {
                Form frm = itemEvent.CurrentForm;
                Items items = frm.Items;
                Item item1 = items.Item("DCDTypeCmb");
                ComboBox specific = item1.Specific as ComboBox;
                Item item2 = items.Item("DCDPLIdCmb");
                try
                {
                    // A fresh item-details document is filled from the form so U_DfltPrMod
                    // reflects the option just chosen rather than saved data.
                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    (itemDetails as UIUDOBean).LoadFromForm(frm);
                    // DCDPLIdCmb is editable in all modes only when the price mode is "GL";
                    // DCDTypeCmb is enabled whatever the mode.
                    item2.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, itemDetails.U_DfltPrMod == "GL" ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                    item1.Enabled = true;
                }
                finally
                {
                    Memory.ReleaseComObject(item2);
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(item1);
                    Memory.ReleaseComObject(items);
                }
            }

            #endregion

            #region Inherit Default Cost Type

            // InhDCDType checked means the cost type is inherited, so the cost type combo and the
            // controls depending on it are locked.
            if (itemEvent.ItemUID == "InhDCDType")
            {
                Form frm = itemEvent.CurrentForm;
                Items items = frm.Items;
                Item customItem = items.Item("InhDCDType");
                CheckBox specificCheckBox = customItem.Specific as CheckBox;
                Item item1 = items.Item("DCDTypeCmb");
                ComboBox comboBoxItem1 = item1.Specific as ComboBox;
                Item item2 = items.Item("DCDPLIdCmb");
                Item item3 = items.Item("PrLstGL");
                Item item4 = items.Item("PrLstCT");
                ComboBox specific = item2.Specific as ComboBox;
                try
                {
                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemDetails) as IItemDetails;
                    (itemDetails as UIUDOBean).LoadFromForm(frm);
                    // Cost type is editable in all modes only when the cost type is not inherited.
                    item1.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, specificCheckBox.Checked ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                    // An empty cost type gets "AC" when not inherited, so the following checks
                    // never see an empty value in that case.
                    if (!specificCheckBox.Checked && string.IsNullOrEmpty(comboBoxItem1.Value))
                        comboBoxItem1.Select("AC", BoSearchKey.psk_ByValue);
                    // Read after the default is applied, so it holds "AC" rather than an empty
                    // string when the default was just selected.
                    string str = comboBoxItem1.Value;
                    // The price-list options are editable only when not inherited and the cost
                    // type is "PL" or "PN"; for example, unchecked with "PN" makes them editable,
                    // while unchecked with "AC" does not.
                    item3.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, specificCheckBox.Checked || str != "PL" && str != "PN" ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                    item4.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, specificCheckBox.Checked || str != "PL" && str != "PN" ? BoModeVisualBehavior.mvb_False : BoModeVisualBehavior.mvb_True);
                    // Follows the check box and the cost type chosen above, with the price mode
                    // taken from the form state loaded above.
                    item2.Enabled = !specificCheckBox.Checked && (str == "PL" || str == "PN") && itemDetails.U_DfltPrMod == "GL";
                    // DCDPLIdCmb defaults to "PP" when not inherited and empty, regardless of
                    // whether it was enabled above.
                    if (!specificCheckBox.Checked && string.IsNullOrEmpty(specific.Value))
                        specific.Select("PP", BoSearchKey.psk_ByValue);
                }
                finally
                {
                    // Releases the COM wrappers taken in this block, together with the form
                    // wrapper.
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(item2);
                    Memory.ReleaseComObject(comboBoxItem1);
                    Memory.ReleaseComObject(item1);
                    Memory.ReleaseComObject(specificCheckBox);
                    Memory.ReleaseComObject(customItem);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(frm);
                }
            }

            #endregion
        }

        #endregion
    }
}
