/*
 * Adds the rows selected in the input grid as input lines on the manufacturing order, bound to the
 * operation selected in the operation grid. Each new line gets whatever share of its component's
 * ratio is not yet assigned, and a quantity scaled by that share. After the loop,
 * `CalculateRatioAuto` gets the keys of the new lines, and the input/output grids and the
 * `OBSelIN` table are reloaded from the order. `SwitchPanel` changes the form settings for each
 * tab, and `HandleEvent` accepts events by form type only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI.Tools.DataTables;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Enumerators;


namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        void AddItemToSelectedItemsIN(Form form)
        {
            // Every exit, including the validation returns below, passes through the finally
            // block, so the form is never left frozen.
            try
            {
                form.Freeze(true);

                var retOp = form.Items.Item("OBInptGrd").Specific as Grid;
                var operationGrid = form.Items.Item("OBOpGrd").Specific as Grid;

                #region Validation
                // Checks run in a fixed order, so the user sees only the first missing step: a
                // routing, then an operation, then at least one item.
                if (operationGrid.Rows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                if (operationGrid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                if (retOp.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                #endregion

                // The order object is stored per form under the key "udo" and is changed in place.
                IManufacturingOrder manufacturingOrder = FormDataHolder.GetResource(form.UniqueID, "udo");
                List<Tuple<string, ManufacturingComponentType, int>> ratioToCalculate = new List<Tuple<string, ManufacturingComponentType, int>>();
            
                var operationSourceDataTable = operationGrid.DataTable;
                var operationRows = operationGrid.Rows;
                // Only the first selected operation, in selection order, is used. The grid row is
                // mapped to its data-table row because the two indexes can differ.
                var selectedOperationRowId = operationGrid.GetDataTableRowIndex(operationRows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder));
                string selectedOperationCode = operationSourceDataTable.GetValue("U_OprCode", selectedOperationRowId);
                int selectedRoutingOperationCode = operationSourceDataTable.GetValue("U_RtgOprCode", selectedOperationRowId);

                // Moves to the last line and appends a blank one if that line already holds data,
                // so the first item fills an empty line and does not overwrite one.
                manufacturingOrder.RoutingOperationInputOutput.SetCurrentLine(manufacturingOrder.RoutingOperationInputOutput.Count - 1);
                if (manufacturingOrder.RoutingOperationInputOutput.IsRowFilled())
                {
                    manufacturingOrder.RoutingOperationInputOutput.Add();
                }

                var sourceDataTable = retOp.DataTable;
                var grid = form.Items.Item("OBInptGrd").Specific as Grid;
                var rows = retOp.Rows;

                for (int i = 0; i < retOp.Rows.SelectedRows.Count; i++)
                {
                    int selectedRowID = rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder);
                    // Selection indexes refer to grid rows, so each one is turned into a
                    // data-table row index before values are read.
                    selectedRowID = grid.GetDataTableRowIndex(selectedRowID);
                    string code = sourceDataTable.GetValue("U_ItemCode", selectedRowID);
                    int baseLine = sourceDataTable.GetValue("U_BaseLine", selectedRowID);
                    string itemType = sourceDataTable.GetValue("ItemType",selectedRowID);
                    // Unrecognised type codes fall back to Item. "PH" is stored as Phantom.
                    ManufacturingComponentType eItemType = ManufacturingComponentType.Item;
                    switch (itemType)
                    {
                        case "CP":
                            eItemType = ManufacturingComponentType.CoProduct;
                            break;
                        case "SC":
                            eItemType = ManufacturingComponentType.Scrap;
                            break;
                        case "PH":
                            eItemType = ManufacturingComponentType.Phantom;
                            break;
                        case "IT":
                            eItemType = ManufacturingComponentType.Item;
                            break;
                    }

                    // Existing lines match when their type and base line, joined as text, equal
                    // this item's. The sum is the part of the component's ratio that is already
                    // used, with lines for any operation counted.
                    double usedRatio = manufacturingOrder.RoutingOperationInputOutput.Where(x => $"{x.U_ItemType.ToString()}{x.U_BaseLine.ToString()}" == $"{eItemType.ToString()}{baseLine}").Sum(q=>q.U_Ratio);

                    manufacturingOrder.RoutingOperationInputOutput.U_OprCode = selectedOperationCode;
                    manufacturingOrder.RoutingOperationInputOutput.U_RtgOprCode = selectedRoutingOperationCode;
                    manufacturingOrder.RoutingOperationInputOutput.U_ItemCode = code;
                    manufacturingOrder.RoutingOperationInputOutput.U_Direction = ItemDirection.Input;
                    manufacturingOrder.RoutingOperationInputOutput.U_BaseLine = baseLine;
                    manufacturingOrder.RoutingOperationInputOutput.U_ItemType = eItemType;
                    // For example, if 0.25 is already used, the new line gets ratio 0.75. A used
                    // ratio above 1 or below 0 gives 0, and so does exactly 1.
                    manufacturingOrder.RoutingOperationInputOutput.U_Ratio = (usedRatio > 1 || usedRatio < 0 ? 0 : 1 - usedRatio);
                    // The quantity receives the raw type code, not the enum. With a full quantity
                    // of 8 and 0.25 used, the line gets 8 × 0.75 = 6.
                    manufacturingOrder.RoutingOperationInputOutput.U_Quantity = (usedRatio > 1 || usedRatio < 0 ? 0 : manufacturingOrder.GetFullQuantityOfMOComponent(itemType, baseLine) * (1- usedRatio));
                    // The key is read back from the current line, so U_RtgCode is whatever value
                    // the line already holds.
                    ratioToCalculate.Add(Tuple.Create<string, ManufacturingComponentType, int>(manufacturingOrder.RoutingOperationInputOutput.U_RtgCode, manufacturingOrder.RoutingOperationInputOutput.U_ItemType, manufacturingOrder.RoutingOperationInputOutput.U_BaseLine));
                    // Add is called after each item is written, so the next item is written after
                    // a new Add.
                    manufacturingOrder.RoutingOperationInputOutput.Add();
                }

                CalculateRatioAuto(manufacturingOrder, ratioToCalculate);
                LoadInOutItems(form, manufacturingOrder);

                var datatable = form.DataSources.DataTables.Item("OBSelIN");
                // The table is cleared first so that, after the refill, it holds only lines for
                // this operation, this routing operation and direction "I".
                datatable.Rows.Clear();
                FillSelectedItems(new Dictionary<string,string>() { { "U_OprCode", selectedOperationCode },
                    { "U_RtgOprCode", selectedRoutingOperationCode.ToString() }, { "U_Direction", "I" } }, manufacturingOrder, datatable);

                SetUpdateForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        void SwitchPanel(PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Tab OBTab1 turns form settings off. Tab OBTab2 turns them on for OBPprpGrp. Other
            // item IDs change nothing.
            if (itemEvent.ItemUID == "OBTab1")
            {
                form.Freeze(true);
                form.Settings.Enabled = false;
                form.Freeze(false);
            }
            else if (itemEvent.ItemUID == "OBTab2")
            {
                form.Freeze(true);
                form.Settings.Enabled = true;
                form.Settings.MatrixUID = "OBPprpGrp";
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Returns true only when the event's form type equals this handler's FormType. No other
        /// field of the event is checked here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == FormType;
        }

    }
}
