/*
 * Binds output components chosen in an SAP Business One form to the routing operation selected in
 * another grid, writing the new lines into the manufacturing order object stored for the form.
 * AddItemToSelectedItemsOUT checks both grid selections and appends one output line per selected
 * component, with a ratio and quantity derived from what is already bound. It then calls
 * CalculateRatioAuto and LoadInOutItems, and rebuilds the OBSelOut data table through
 * FillSelectedItems. The order object is shared through FormDataHolder under the form's unique ID
 * and the key "udo". The form stays frozen during the update and is unfrozen in finally, even on
 * early return.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Replaces the rows of dt with the routing input/output lines that match the direction,
        /// operation code and routing operation code in dictionary, skipping lines without an item
        /// code. The dictionary needs all three keys, or its indexer throws. Any U_Direction other
        /// than "I" selects output lines.
        /// </summary>
        private static void FillSelectedItems(Dictionary<string, string> dictionary, IManufacturingOrder udo, DataTable dt)
        {
            dt.Rows.Clear();

            // Deferred query: it runs once for Count and again in the foreach, so both passes see
            // the same filter. The routing operation code is compared as text, so a line with 10
            // matches "10".
            var selectedItems = udo
                .RoutingOperationInputOutput
                .Where(p =>
                    (int)p.U_Direction == (dictionary["U_Direction"] == "I" ? (int)ItemDirection.Input : (int)ItemDirection.Output)
                    && p.U_OprCode == dictionary["U_OprCode"]
                    && p.U_RtgOprCode.ToString().Equals(dictionary["U_RtgOprCode"])
                    && !string.IsNullOrEmpty(p.U_ItemCode)
            );

            // Adds all rows in one call, so each SetValue at index i from 0 to count-1 writes into
            // a row that already exists.
            dt.Rows.Add(selectedItems.Count()); // Adding row dynamically
            var i = 0;
            foreach (var item in selectedItems)
            {
                dt.SetValue("U_ItemCode", i, item.U_ItemCode);
                var type = string.Empty;
                var itemName = string.Empty;
                int seq = 0;
                double result = 0;
                double actual = 0;

                // The component type decides which order collection supplies name, sequence,
                // result and actual quantity, matching its U_LineNum to this line's U_BaseLine. If
                // no line matches, name stays empty and the numbers stay 0. A type outside these
                // four cases also leaves the type code empty.
                switch (item.U_ItemType)
                {
                    case ManufacturingComponentType.Item:
                        type = "IT";

                        var itemLine = udo.Items.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemLine != null)
                        {
                            itemName = itemLine.U_Description;
                            seq = itemLine.U_Sequence;
                            result = itemLine.U_Result;
                            actual = itemLine.U_ActualQty;
                        }
                        break;

                    case ManufacturingComponentType.Scrap:
                        type = "SC";

                        var itemScrap = udo.Scraps.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemScrap != null)
                        {
                            itemName = itemScrap.U_Description;
                            seq = itemScrap.U_Sequence;
                            result = itemScrap.U_Result;
                            actual = itemScrap.U_ActualQty;
                        }
                        break;

                    case ManufacturingComponentType.CoProduct:
                        type = "CP";

                        var itemCoproduct = udo.Coproducts.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemCoproduct != null)
                        {
                            itemName = itemCoproduct.U_Description;
                            seq = itemCoproduct.U_Sequence;
                            result = itemCoproduct.U_Result;
                            actual = itemCoproduct.U_ActualQty;
                        }
                        break;

                    case ManufacturingComponentType.Phantom:
                        type = "PH";

                        var itemPhantom = udo.Phantoms.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (itemPhantom != null)
                        {
                            itemName = itemPhantom.U_Description;
                            seq = itemPhantom.U_Sequence;
                            result = itemPhantom.U_Result;
                            actual = itemPhantom.U_ActualQty;
                        }
                        break;
                }

                // Enum values are written back as the short codes the grid uses: Yes becomes "Y"
                // and anything else "N"; Input becomes "I" and anything else "O".
                dt.SetValue("U_ItemType", i, type);
                dt.SetValue("U_IOOprCode", i, item.U_IOOprCode);
                dt.SetValue("U_Sequence", i, seq);
                dt.SetValue("ItemName", i, itemName);
                dt.SetValue("U_InTimeCalc", i, item.U_InTimeCalc ==  YesNoType.Yes ? "Y" : "N");
                dt.SetValue("U_BaseLine", i, item.U_BaseLine);
                dt.SetValue("U_RtgCode", i, item.U_RtgCode);
                dt.SetValue("U_OprCode", i, item.U_OprCode);
                dt.SetValue("U_RtgOprCode", i, item.U_RtgOprCode);
                dt.SetValue("U_Direction", i, item.U_Direction == ItemDirection.Input ? "I" : "O");
                dt.SetValue("U_Result", i, result);
                dt.SetValue("U_ActualQty", i, actual);
                dt.SetValue("U_Quantity", i, item.U_Quantity);
                dt.SetValue("U_Ratio", i, item.U_Ratio);

                // The row index advances only here, keeping it in step with the enumeration order
                // of selectedItems.
                i++;
            }
        }

        /// <summary>
        /// Method add Item to Out Selected table
        /// </summary>
        /// <param name="form">Current SAP Application Form</param>
        private void AddItemToSelectedItemsOUT(Form form)
        {
            // Freeze is inside try, so the finally block unfreezes the form on every exit,
            // including the three validation returns and any exception.
            try
            {
                form.Freeze(true);

                Grid outGrid = form.Items.Item("OBOutGrd").Specific as Grid;
                Grid opGrid = form.Items.Item("OBOpGrd").Specific as Grid;

                // Checks run in this order: routing grid has rows, an operation is selected, at
                // least one output component is selected. Each failure shows a translated status
                // bar error and returns before the order is touched.
                if (opGrid.Rows.Count == 0)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (opGrid.Rows.SelectedRows.Count == 0)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (outGrid.Rows.SelectedRows.Count == 0)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                // All edits below go to this order object, not to the grids; the grids are rebuilt
                // from it afterwards.
                IManufacturingOrder udo = FormDataHolder.GetResource(form.UniqueID, "udo");
                var itemsForRatioUpdate = new List<Tuple<string, ManufacturingComponentType, int>>();

                var dtOpGrd = opGrid.DataTable;
                // Only the first selected operation is used. Its grid row index is mapped to the
                // data table row so the codes are read from the row behind it.
                var rtgSelIndex = opGrid.GetDataTableRowIndex(opGrid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder));
                string oprCode = dtOpGrd.GetValue("U_OprCode", rtgSelIndex);
                int rtgOprCode = dtOpGrd.GetValue("U_RtgOprCode", rtgSelIndex);

                // One empty row is added by default
                udo.RoutingOperationInputOutput.SetCurrentLine(udo.RoutingOperationInputOutput.Count - 1);
                // If the last line already holds data, a blank line is appended. Otherwise the
                // existing empty line is reused. The loop fills the current line and then calls
                // Add, so a trailing empty line remains afterwards.
                if (udo.RoutingOperationInputOutput.IsRowFilled())
                {
                    udo.RoutingOperationInputOutput.Add();
                }

                var dtOutGrd = outGrid.DataTable;
                var outGrd = form.Items.Item("OBOutGrd").Specific as Grid;
                // Selected output rows are handled in selection order, each mapped from grid row
                // to data table row before its values are read.
                for (var i = 0; i < outGrid.Rows.SelectedRows.Count; i++)
                {
                    var index = outGrid.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                    index = outGrd.GetDataTableRowIndex(index);

                    string itemCode = dtOutGrd.GetValue("U_ItemCode", index);
                    int baseLine = dtOutGrd.GetValue("U_BaseLine", index);
                    string itemType = dtOutGrd.GetValue("ItemType", index);

                    // Any ItemType code other than CP, SC or PH falls back to Item.
                    var type = ManufacturingComponentType.Item;
                    switch (itemType)
                    {
                        case "CP": // Coproduct
                            type = ManufacturingComponentType.CoProduct;
                            break;
                        case "SC": // Scrap
                            type = ManufacturingComponentType.Scrap;
                            break;
                        case "PH": //Phantom
                            type = ManufacturingComponentType.Phantom;
                            break;
                        case "IT":
                            type = ManufacturingComponentType.Item;
                            break;
                        default:
                            break;
                    }

                    var ratio = udo.RoutingOperationInputOutput
                               .Where(x => $"{x.U_ItemType.ToString()}{x.U_BaseLine.ToString()}" == $"{type.ToString()}{baseLine}")
                               .Sum(q => q.U_Ratio);

                    udo.RoutingOperationInputOutput.U_OprCode = oprCode;
                    udo.RoutingOperationInputOutput.U_RtgOprCode = rtgOprCode;
                    udo.RoutingOperationInputOutput.U_ItemCode = itemCode;
                    udo.RoutingOperationInputOutput.U_Direction = ItemDirection.Output;
                    udo.RoutingOperationInputOutput.U_BaseLine = baseLine;
                    udo.RoutingOperationInputOutput.U_ItemType = type;
                    // The new line takes the remaining share. For example, an existing sum of 0.4
                    // gives ratio 0.6 and quantity 0.6 times the component's full quantity, so 100
                    // becomes 60. A sum above 1 or below 0 sets both to 0, and a sum of exactly 1
                    // also yields 0.
                    udo.RoutingOperationInputOutput.U_Ratio = ratio > 1 || ratio < 0 ? 0 :  1 - ratio;
                    udo.RoutingOperationInputOutput.U_Quantity = ratio > 1 || ratio < 0 ? 0 : udo.GetFullQuantityOfMOComponent(itemType, baseLine) * (1 - ratio);
                    // Records routing code, type and base line of the filled line before Add moves
                    // the current line, so CalculateRatioAuto can revisit each touched component.
                    itemsForRatioUpdate.Add(Tuple.Create(udo.RoutingOperationInputOutput.U_RtgCode, udo.RoutingOperationInputOutput.U_ItemType, udo.RoutingOperationInputOutput.U_BaseLine));
                    udo.RoutingOperationInputOutput.Add();
                }

                // Calculate ratio for added lines
                this.CalculateRatioAuto(udo, itemsForRatioUpdate);

                // Loading all selected components
                LoadInOutItems(form, udo, -1);
                // OBSelOut is refilled with the output lines of the chosen operation, now
                // including those just added.
                DataTable sourceSelOut = form.DataSources.DataTables.Item("OBSelOut");
                sourceSelOut.Rows.Clear();
                FillSelectedItems(new Dictionary<string, string>
                    {
                        {
                             "U_OprCode", oprCode
                        },
                        {
                             "U_RtgOprCode", rtgOprCode.ToString()
                        },
                        {
                            "U_Direction","O"
                        }
                    },
                udo,
                sourceSelOut);

                //Refresh control Buttons
                SetUpdateForm(form);
            }
            finally
            {
                // Always releases the freeze set at the start.
                form.Freeze(false);
            }
        }
    }
}
