/*
 * Binds output lines to a routing operation on the manufacturing order operation binding form. The
 * order object is taken from FormDataHolder under "udo". The first operation selected in "OBOpGrd"
 * and each row selected in "OBOutGrd" become new RoutingOperationInputOutput lines with direction
 * Output. The order then reloads its input/output items on the form, FillSelectedItems rebuilds
 * the "OBSelOut" table with the output lines now bound to that operation, and SetUpdateForm is
 * called. The form stays frozen during all of this and is released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Clears dt and refills it with one row per matching RoutingOperationInputOutput line. The
        /// dictionary must hold the keys U_Direction, U_OprCode and U_RtgOprCode, because the
        /// Dictionary indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        private void FillSelectedItems(Dictionary<string, string> dictionary, IManufacturingOrder udo, DataTable dt)
        {
            dt.Rows.Clear();
            // "I" maps to 1 and any other value maps to 2, which is compared with the int value of
            // U_Direction. For example, "O" keeps only lines whose direction value is 2. The
            // routing operation code is compared as text, so 5 matches "5" but not "05", and lines
            // with an empty item code are skipped.
            var result = udo.RoutingOperationInputOutput.Where(p => ( (int)p.U_Direction == (dictionary["U_Direction"] == "I" ? 1 : 2) ) && p.U_OprCode == dictionary["U_OprCode"] &&
            (p.U_RtgOprCode.ToString().Equals(dictionary["U_RtgOprCode"]) && !string.IsNullOrEmpty(p.U_ItemCode)));
            // The query is deferred, so Count() and the foreach each run it again. Rows are
            // pre-added here, and i then addresses them in the order the foreach returns the
            // lines.
            dt.Rows.Add(result.Count());
            int i = 0;

            foreach (var item in result)
            {
                dt.SetValue("U_ItemCode", i, item.U_ItemCode);
                string itemType = string.Empty;
                string itemDesc = string.Empty;
                int sequence = 0;
                double result1 = 0;
                double itemQty = 0;
                // Description, sequence, result and actual quantity are looked up in Items,
                // Scraps, Coproducts or Phantoms by matching U_LineNum to the line's U_BaseLine.
                // If no source line is found they stay empty or zero. If the type is none of the
                // four cases, the type code stays empty as well.
                switch (item.U_ItemType)
                {
                    case ManufacturingComponentType.Item:
                        itemType = "IT";
                        IManufacturingOrderItems tmpItem = udo.Items.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (tmpItem != null)
                        {
                            itemDesc = tmpItem.U_Description;
                            sequence = tmpItem.U_Sequence;
                            result1 = tmpItem.U_Result;
                            itemQty = tmpItem.U_ActualQty;
                        }
                        break;
                    case ManufacturingComponentType.Scrap:
                        itemType = "SC";
                        IManufacturingOrderScraps tmpScrap = udo.Scraps.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);
                        if (tmpScrap != null)
                        {
                            itemDesc = tmpScrap.U_Description;
                            sequence = tmpScrap.U_Sequence;
                            result1 = tmpScrap.U_Result;
                            itemQty = tmpScrap.U_ActualQty;
                        }
                        break;
                    case ManufacturingComponentType.Coproduct:
                        itemType = "CP";
                        IManufacturingOrderCoproducts tmpCop = udo.Coproducts.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);

                        if (tmpCop != null)
                        {
                            itemDesc = tmpCop.U_Description;
                            sequence = tmpCop.U_Sequence;
                            result1 = tmpCop.U_Result;
                            itemQty = tmpCop.U_ActualQty;
                        }
                        break;
                    case ManufacturingComponentType.Phantom:
                        itemType = "PH";
                        IManufacturingOrderPhantoms phantom = udo.Phantoms.FirstOrDefault(p => p.U_LineNum == item.U_BaseLine);

                        if (phantom != null)
                        {
                            itemDesc = phantom.U_Description;
                            sequence = phantom.U_Sequence;
                            result1 = phantom.U_Result;
                            itemQty = phantom.U_ActualQty;
                        }
                        break;
                }


                dt.SetValue("U_ItemType", i, itemType);
                dt.SetValue("U_IOOprCode", i, item.U_IOOprCode);
                dt.SetValue("U_Sequence", i, sequence);
                dt.SetValue("ItemName", i, itemDesc);
                // Enums are written as one-letter codes. Direction Input becomes "I" and any other
                // direction becomes "O".
                dt.SetValue("U_InTimeCalc", i, item.U_InTimeCalc == YesNoType.Yes ? "Y" : "N");
                dt.SetValue("U_BaseLine", i, item.U_BaseLine);
                dt.SetValue("U_RtgCode", i, item.U_RtgCode);
                dt.SetValue("U_OprCode", i, item.U_OprCode);
                dt.SetValue("U_RtgOprCode", i, item.U_RtgOprCode);
                dt.SetValue("U_Direction", i, item.U_Direction == ItemDirection.Input ? "I" : "O");
                dt.SetValue("U_Result", i, result1);
                dt.SetValue("U_ActualQty", i, itemQty);
                i++;
            }

        }
        /// <summary>
        /// Each selected output row is appended as an Output line of the selected routing
        /// operation, and the selected-items table is then refreshed.
        /// </summary>
        private void AddItemToSelectedItemsOUT(Form form)
        {
            try
            {
                form.Freeze(true);
                SAPbouiCOM.Grid gridOut = form.Items.Item("OBOutGrd").Specific as SAPbouiCOM.Grid;

                Grid refOpGrid = form.Items.Item("OBOpGrd").Specific as SAPbouiCOM.Grid;
                // The checks run in order: no operation rows, then no selected operation, then no
                // selected output row. Each one shows a translated status bar error and returns;
                // the finally block still unfreezes the form.
                if (refOpGrid.Rows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                else if (refOpGrid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                if (gridOut.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                IManufacturingOrder udo = FormDataHolder.GetResource(form.UniqueID, "udo");
                DataTable refTable = refOpGrid.DataTable;
                // Only the first operation in selection order is used. The grid row is mapped to
                // its data table row before values are read.
                int selectedRow = refOpGrid.GetDataTableRowIndex(refOpGrid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder));
                string operationCode = refTable.GetValue("U_OprCode", selectedRow);
                int RtgOprCode = refTable.GetValue("U_RtgOprCode", selectedRow);
                // Moves to the last line and appends a blank one if that line is already filled,
                // so the first selection is written to an empty line instead of overwriting
                // existing data.
                udo.RoutingOperationInputOutput.SetCurrentLine(udo.RoutingOperationInputOutput.Count - 1);
                if (udo.RoutingOperationInputOutput.IsRowFilled())
                    udo.RoutingOperationInputOutput.Add();
                DataTable gridTable = gridOut.DataTable;
                Grid form_Grid = form.Items.Item("OBOutGrd").Specific as SAPbouiCOM.Grid;
                int DataTableRowIndex;
                for (int i = 0; i < gridOut.Rows.SelectedRows.Count; i++)
                {
                    // Selected rows are taken in selection order, and each is mapped to its data
                    // table row before its values are read.
                    int selectedRow2 = gridOut.Rows.SelectedRows.Item(i, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                    DataTableRowIndex = form_Grid.GetDataTableRowIndex(selectedRow2);

                    string itemCode = gridTable.GetValue("U_ItemCode", DataTableRowIndex);
                    int BaseLine = gridTable.GetValue("U_BaseLine", DataTableRowIndex);
                    // This reads the type code from the "ItemType" column of the output grid's
                    // table. It is translated back to the enum using the same codes
                    // FillSelectedItems writes.
                    string type = gridTable.GetValue("ItemType", DataTableRowIndex);
                    // An unrecognised or empty code leaves the type as Item.
                    ManufacturingComponentType outputType = ManufacturingComponentType.Item;
                    switch (type)
                    {
                        case "CP":
                            outputType = ManufacturingComponentType.Coproduct;
                            break;
                        case "SC":
                            outputType = ManufacturingComponentType.Scrap;
                            break;
                        case "PH":
                            outputType = ManufacturingComponentType.Phantom;
                            break;
                        case "IT":
                            outputType = ManufacturingComponentType.Item;
                            break;
                    }
                    // Each iteration fills the current line with the selected operation's codes,
                    // the item, its base line and its type. It then calls Add before the next
                    // selection is written.
                    udo.RoutingOperationInputOutput.U_OprCode = operationCode;
                    udo.RoutingOperationInputOutput.U_RtgOprCode = RtgOprCode;
                    udo.RoutingOperationInputOutput.U_ItemCode = itemCode;
                    udo.RoutingOperationInputOutput.U_Direction = ItemDirection.Output;
                    udo.RoutingOperationInputOutput.U_BaseLine = BaseLine;
                    udo.RoutingOperationInputOutput.U_ItemType = outputType;

                    udo.RoutingOperationInputOutput.Add();
                }
                (udo as ManufacturingOrder).LoadInOutItems(form);

                // After the order's items are reloaded, the selected-output table is rebuilt from
                // the order's lines instead of being edited row by row.
                var dt = form.DataSources.DataTables.Item("OBSelOut");
                dt.Rows.Clear();

                // These keys match what FillSelectedItems reads. "O" limits it to output lines,
                // and the routing operation code is stored as a string to fit that method's text
                // comparison.
                var d = new Dictionary<string, string>();
                d.Add("U_OprCode", operationCode);
                d.Add("U_RtgOprCode", Convert.ToString(RtgOprCode));
                d.Add("U_Direction", "O");
                FillSelectedItems(d, udo, dt);
                SetUpdateForm(form);
            }
            finally
            {
                // Runs on the early returns and on exceptions too, so the form is never left
                // frozen.
                form.Freeze(false);
            }
        }
    }
}
