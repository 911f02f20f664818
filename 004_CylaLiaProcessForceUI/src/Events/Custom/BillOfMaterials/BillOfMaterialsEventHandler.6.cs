/*
 * Handles combo-selection events on the bill-of-materials form through three independent checks,
 * each keyed on the item that raised the event. The "act_bcb" button combo either opens the
 * technology master-data form for the current code or, when the form is in OK mode, copies the
 * bill of materials into a newly opened manufacturing-order form. Issue-type changes in the
 * co-product and scrap matrices from "M" to "B" or "F" are reverted when the item's manage type is
 * "B" or "S". For changed items, "13" reloads the bill through its UDO bean and, in add mode,
 * opens an existing bill for the same item and revision. "Items" recomputes which rows may edit
 * the "col_bin" column. Most paths build a UDO bean with LoadFromForm, change it, and push it back
 * with LoadToForm or LoadToFormAfterLoad.
 */
#region

using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System.Collections.Generic;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        #region ui_events

        /// <summary>
        /// The three top-level checks are separate ifs, not else-ifs, so one event passes through
        /// every check whose condition holds. Only the ItemChanged block can return early.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "act_bcb")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;
                    // Specific is a dynamic COM object, so the assignment to ButtonCombo is
                    // resolved at run time.
                    ButtonCombo combo = form.Items.Item(itemEvent.ItemUID).Specific;

                    string selectedValue = combo.Selected.Value;
                    // The caption is reset right after reading the selection, so the combo always
                    // shows the translated copy-to label rather than the entry the user chose.
                    combo.Caption = Translation.GetTranslatedMessage("DORBEFEN_COPYTO_BOM");
                    if (selectedValue == "OpenTechnology")
                    {
                        // Row 0 of the header table holds the single bill being edited.
                        string Code = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM").GetValue("Code", 0);
                        FormOpener.OpenMasterDataForm("DORBEFEN_81", Code,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.otBillOfMaterials, false);
                    }
                    else if (selectedValue == "CopyToMOR")
                    {
                        // Copying needs OK mode, where the form shows saved, unchanged data. Any
                        // other mode goes to the status-bar error in the else branch.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                        {
                            // The bean is filled from the form's current data, so U_ItemCode is
                            // the value on screen.
                            var bom = UdoFactoryClass.CreateDocument(string.Empty,
                                CylaLia.ProcessForce.API.Core.ObjectTypes.otBillOfMaterials) as IBillOfMaterial;
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean) bom).LoadFromForm(form);
                            var itemCode = bom.U_ItemCode;
                            // A phantom item throws before any manufacturing-order form is opened.
                            // The exception is caught by the outer handler and shown in the status
                            // bar.
                            if (PhantomItemCode(itemCode))
                            {
                                throw new BillOfMaterialsNotValidException(
                                    Translation.GetTranslatedMessage("DORBEFEN_BillOfMaterialsPhantomException"));
                            }

                            // The manufacturing-order form is opened through its menu UID and then
                            // filled from code below.
                            var frmMO = FormOpener.OpenFormByMenuUID("DORBEFEN_6") as Form;
                            try
                            {
                                Matrix matrixItemsAdd = frmMO.Items.Item("Items").Specific as Matrix;
                                Columns colsItemsAdd = matrixItemsAdd.Columns;
                                // Freezing hides the intermediate redraws while the order is
                                // filled in. The finally block unfreezes the form on every path,
                                // including exceptions that are not caught here and propagate.
                                frmMO.Freeze(true);
                                // The order bean is read from the freshly opened form. Then the
                                // bill code and default series are set, and the result is written
                                // back with LoadToFormAfterLoad. The moi.Items loop below reads
                                // the bean as it stands after these calls.
                                IManufacturingOrder moi =
                                    UdoFactoryClass.CreateDocument(string.Empty,
                                        CylaLia.ProcessForce.API.Core.ObjectTypes
                                            .otManufacturingOrder);
                                ((CylaLia.ProcessForce.API.Core.UIUDOBean) moi).LoadFromForm(frmMO);
                                moi.U_BOMCode = bom.Code;
                                ((CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder) moi)
                                    .SetDefaultSeries();
                                ((CylaLia.ProcessForce.API.Core.UIUDOBean) moi).LoadToFormAfterLoad(frmMO);

                                // Index 0 marks the column as not found, so the editability step
                                // runs only when "col_bin" sits at position 1 or later.
                                int index = 0;
                                for (int i = 0; i < colsItemsAdd.Count; i++)
                                {
                                    if (colsItemsAdd.Item(i).UniqueID == "col_bin")
                                    {
                                        index = i;
                                        break;
                                    }
                                }

                                if (index > 0)
                                {
                                    // The outer key is the 1-based matrix row. The inner key is
                                    // the column index, mapped to a list of property name and
                                    // value pairs.
                                    var PropertiesList =
                                        new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();
                                    // The row counter advances for every item, whatever its issue
                                    // type, so the nth item maps to matrix row n. For example,
                                    // issue types "M", "B", "m" give row 1 not editable, row 2
                                    // editable and row 3 not editable, because the comparison
                                    // ignores case.
                                    var row = 1;
                                    foreach (var mi in moi.Items)
                                    {
                                        if (mi.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            var rowDict = new Dictionary<int, List<Tuple<string, object>>>();
                                            rowDict.Add(index,
                                                new List<Tuple<string, object>>
                                                    {new Tuple<string, object>("editable", false)});
                                            PropertiesList.Add(row, rowDict);
                                        }
                                        else
                                        {
                                            var rowDict = new Dictionary<int, List<Tuple<string, object>>>();
                                            rowDict.Add(index,
                                                new List<Tuple<string, object>>
                                                    {new Tuple<string, object>("editable", true)});
                                            PropertiesList.Add(row, rowDict);
                                        }

                                        row++;
                                    }

                                    // The whole dictionary is applied in one call after all rows
                                    // have been collected.
                                    FormTools.SetPropertiesForMatrixCells(matrixItemsAdd, PropertiesList);
                                }
                            }
                            catch (InvalidRevisionException ex)
                            {
                                // On an invalid revision the order form stays open with whatever
                                // was already loaded, and the message goes to the status bar.
                                CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(ex.Message,
                                    BoMessageTime.bmt_Medium, true);
                            }
                            catch (CylaLia.ProcessForce.API.Documents._Production_Planing_._Manufacturing_Order_.ManufacturingOrder.Exception.RoutingNotActiveException e1)
                            {
                                (UdoFactoryClass.CreateDocument(
                                        string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes
                                            .otManufacturingOrder) as IManufacturingOrder as
                                    CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frmMO);
                                // Before this message, a blank order bean is loaded into the form,
                                // which replaces the partly filled order.
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e1.Message,
                                    BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                            }
                            finally
                            {
                                // The unfreeze runs even when LoadFromForm or the column lookup
                                // fails.
                                frmMO.Freeze(false);
                            }
                        }
                        else
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                                Translation.GetTranslatedMessage("DORBEFEN_BOM_COpyToMo_FormMode"), BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                        }
                    }
                }
                catch (BillOfMaterialsNotValidException ex)
                {
                    // This handler catches only the phantom-item rejection raised inside the
                    // act_bcb branch.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium,
                        BoStatusBarMessageType.smt_Error);
                }
            }

            // Only the co-product and scrap matrices are checked here. The "Items" matrix is not
            // covered by this rule.
            if (itemEvent.ItemUID.Equals("CoProducts") ||
                itemEvent.ItemUID.Equals("Scraps"))
            {
                if (itemEvent.ColUID.Equals("issueType"))
                {
                    // comboValue holds the value before the change, and GetComboBoxValue supplies
                    // the newly selected one. If either is null, the check is skipped.
                    string previousComboValue = comboValue;
                    string newComboValue = GetComboBoxValue(itemEvent);
                    if (previousComboValue != null && (newComboValue != null) &&
                        previousComboValue.Equals("M"))
                    {
                        // Only a change from "M" to "B" or "F" is checked. Other transitions are
                        // accepted without any lookup.
                        if (newComboValue.Equals("B") ||
                            newComboValue.Equals("F"))
                        {
                            // Event rows are 1-based while data-source offsets are 0-based. For
                            // example, a change in matrix row 3 reads offset 2 of the table chosen
                            // by GetDBDataSourceUID.
                            string itemCode = itemEvent.CurrentForm.DataSources.DBDataSources
                                .Item(GetDBDataSourceUID(itemEvent.ItemUID)).GetValue("U_ItemCode",
                                    itemEvent.Row - 1).Trim();
                            var itemManageType = CylaLia.Core.DI.Tools.ItemUtils.GetItemManageType(string.Empty, itemCode);
                            if (itemManageType.Equals("B") || itemManageType.Equals("S"))
                            {
                                // The change is rejected when the item's manage type is "B" or
                                // "S".
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_INVALID_ISSUE_TYPE_CHANGE");
                                // The row number is stored in the rowNumber field before the cell
                                // is reverted.
                                rowNumber = itemEvent.Row;
                                // Selecting comboValue by value puts the previous issue type back
                                // into the changed cell.
                                var mtx = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as Matrix;
                                (GetMatrixCell(mtx, itemEvent.ColUID, itemEvent.Row) as ComboBox).Select(comboValue,
                                    BoSearchKey.psk_ByValue);
                            }
                        }
                    }
                }
            }

            if (itemEvent.ItemChanged)
            {
                // The bill makes a round trip from the form into the bean and back to the form.
                // Any exception in that round trip is ignored, and the form wrapper is released in
                // the finally block.
                if (itemEvent.ItemUID.Equals("13"))
                {
                    Form form = itemEvent.CurrentForm;
                    var bom =
                        UdoFactoryClass.CreateDocument("",
                            CylaLia.ProcessForce.API.Core.ObjectTypes.otBillOfMaterials) as IBillOfMaterial;
                    try
                    {
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean) bom).LoadFromForm(form);

                        ((CylaLia.ProcessForce.API.Core.UIUDOBean) bom).LoadToForm(form);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }

                    // Outside add mode, returning here stops the later code-change and Items
                    // branches from running for the same event. In add mode the code-change
                    // branch below still runs and then returns.
                    if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        return;
                    }
                }

                // In add mode, entering an item code and revision that already have a bill
                // switches to that existing bill. The branch returns in every mode, so the "Items"
                // check is never reached for item "13".
                if (itemEvent.ItemUID == "13")
                {
                    Form form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        var bom = UdoFactoryClass.CreateDocument(string.Empty,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.otBillOfMaterials) as IBillOfMaterial;
                        ((CylaLia.ProcessForce.API.Core.UIUDOBean) bom).LoadFromForm(form);
                        // An empty or null code means no bill exists yet for this item and
                        // revision, so add mode continues undisturbed.
                        var code = GetBillOfMaterialsCode(bom.U_ItemCode, bom.U_Revision);
                        if (!String.IsNullOrEmpty(code))
                        {
                            try
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_81", code,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.otBillOfMaterials);
                            }
                            catch (Exception ex)
                            {
                                // A failure to open the existing bill is shown as an error
                                // together with the exception text. The event itself continues
                                // normally.
                                StatusBarTools.DisplayErrorMessage(
                                    "DORBEFEN_BillOfMaterials_SelectedDataCouldNotBeLoadedError", ex.Message);
                            }
                        }
                    }

                    return;
                }

                // This branch applies the same editability rule as the copy-to-order path, using
                // the bill's own items read from this form.
                if (itemEvent.ItemUID == "Items")
                {
                    Form form = itemEvent.CurrentForm;
                    Items items = form.Items;
                    Item itemItems = items.Item("Items");
                    Matrix matrixItems = itemItems.Specific as Matrix;
                    Columns colsItems = matrixItems.Columns;
                    var currentRow = matrixItems.GetCellFocus().rowIndex;

                    try
                    {
                        int index = 0;
                        // The lookup uses the same "col_bin" search and index-0 meaning as the
                        // copy-to-order path.
                        for (int i = 0; i < colsItems.Count; i++)
                        {
                            if (colsItems.Item(i).UniqueID == "col_bin")
                            {
                                index = i;
                                break;
                            }
                        }

                        if (index > 0)
                        {
                            var bom =
                                UdoFactoryClass.CreateDocument(string.Empty,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.otBillOfMaterials) as IBillOfMaterial;
                            ((CylaLia.ProcessForce.API.Core.UIUDOBean) bom).LoadFromForm(form);

                            var PropertiesList =
                                new Dictionary<int, Dictionary<int, List<Tuple<string, object>>>>();
                            var row = 1;
                            // Rows are numbered from 1 in item order, matching matrix rows
                            // one-to-one.
                            foreach (var mi in bom.Items)
                            {
                                if (mi.U_IssueType.Equals("M", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var rowDict = new Dictionary<int, List<Tuple<string, object>>>();
                                    rowDict.Add(index,
                                        new List<Tuple<string, object>> {new Tuple<string, object>("editable", false)});
                                    PropertiesList.Add(row, rowDict);
                                }
                                else
                                {
                                    var rowDict = new Dictionary<int, List<Tuple<string, object>>>();
                                    rowDict.Add(index,
                                        new List<Tuple<string, object>> {new Tuple<string, object>("editable", true)});
                                    PropertiesList.Add(row, rowDict);
                                }

                                row++;
                            }

                            FormTools.SetPropertiesForMatrixCells(matrixItems, PropertiesList);
                        }
                    }
                    finally
                    {
                        // The COM wrappers obtained above are released together, even when
                        // building or applying the properties throws.
                        Memory.ReleaseComObject(new object[] {colsItems, matrixItems, itemItems, items});
                    }

                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// The check is delegated to ItemUtils.IsPahntomItem, with an empty string as the first
        /// argument.
        /// </summary>
        private bool PhantomItemCode(string itemCode)
        {
            return CylaLia.Core.DI.Tools.ItemUtils.IsPahntomItem(string.Empty, itemCode);
        }

        private string GetDBDataSourceUID(string itemUID)
        {
            if (itemUID.Equals("Items"))
            {
                return "@DORBEFEN_BOM1";
            }

            if (itemUID.Equals("CoProducts"))
            {
                return "@DORBEFEN_BOM3";
            }

            if (itemUID.Equals("Scraps"))
            {
                return "@DORBEFEN_BOM4";
            }

            return string.Empty;
        }
    }
}
