/*
 * Removes the selected input rows of one routing operation from the bill of materials shown on the
 * form, then rebuilds the input grid. DelItemToSelectedItemsIN loads the form into a BOM document
 * and deletes the matching input/output lines. If any of those lines are phantom components and
 * the user confirms, it also unbinds the operation relations tied to them. CalculateRatioAuto then
 * re-splits quantities among the remaining lines of each affected component, and the document is
 * written back to the form. The grid's data table is refilled from the form's database source, and
 * GetSequence supplies each row's sequence and name, with ShowErrorMessage warning when a
 * component is missing.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        private void DelItemToSelectedItemsIN(Form form)
        {
            try
            {
                // Freezing happens before either early return, so the finally block unfreezes the
                // form on those returns, on the user's No answer and on exceptions.
                form.Freeze(true);
                var grid = (SAPbouiCOM.Grid)form.Items.Item("OBSelInGrd").Specific;

                // An empty grid has nothing to remove and returns without a message.
                if (grid.Rows.Count == 0)
                    return;

                if (grid.Rows.SelectedRows.Count == 0)
                {
                    // Nothing is selected, so the method shows an error in the status bar and
                    // changes nothing.
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    return;
                }
                // All edits below are made to this document object, which is built from the form's
                // current data and reaches the form again only through
                // LoadToFormWithourRefreshingComboBoxes.
                var BOM = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BillOfMaterials) as API.Documents.BillOfMaterials.IBillOfMaterial;
                BOM.LoadFromForm(form);

                var selInDT = grid.DataTable;

                // The routing, operation and routing-operation codes come from the first selected
                // row in selection order only, so a line is removed only if it matches these three
                // codes and also one of the selected U_IOOprCode values.
                int listRowIndex = grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder));

                string rtgCodeToDel = selInDT.GetValue("U_RtgCode", listRowIndex);
                string oprCodeToDel = selInDT.GetValue("U_OprCode", listRowIndex);
                int rtgOprCode = selInDT.GetValue("U_RtgOprCode", listRowIndex);
                var operationsToDelete = new List<int>();

                // Collects the U_IOOprCode of every selected row, each mapped from grid row to
                // data-table row.
                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    int selectedRow = grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));
                    int rtgOprCodeSelected = selInDT.GetValue("U_IOOprCode", selectedRow);
                    operationsToDelete.Add(rtgOprCodeSelected);
                }
                // These three lists are filled in the same pass: row indexes to delete, (routing,
                // item type, base line) keys whose ratios must be recomputed, and base lines of
                // phantom items.
                var rowIndexToDeleteList = new List<int>();
                var componentsWithRelation = new List<Tuple<string, CylaLia.ProcessForce.API.Enumerators.ManufacturingComponentType, int>>();
                var lineToDelList = new List<int>();
                for (int i = 0; i < BOM.RoutingsOperationInputOutput.Count; i++)
                {
                    // SetCurrentLine makes the U_ properties below read row i of the collection.
                    BOM.RoutingsOperationInputOutput.SetCurrentLine(i);

                    if (BOM.RoutingsOperationInputOutput.U_RtgCode == rtgCodeToDel && BOM.RoutingsOperationInputOutput.U_OprCode == oprCodeToDel && BOM.RoutingsOperationInputOutput.U_RtgOprCode == rtgOprCode && operationsToDelete.Contains(BOM.RoutingsOperationInputOutput.U_IOOprCode))
                    {
                        // Phantom lines are noted by base line so that their operation relations
                        // can be unbound after confirmation.
                        if (API.Documents.Costing.CostingTools.IsPhantom("", BOM.RoutingsOperationInputOutput.U_ItemCode))
                        {
                            lineToDelList.Add(BOM.RoutingsOperationInputOutput.U_BaseLine);
                        }
                        rowIndexToDeleteList.Add(i);
                        // A key is recorded for every removed line so that the lines of the same
                        // component that remain get new ratios.
                        componentsWithRelation.Add(Tuple.Create(BOM.RoutingsOperationInputOutput.U_RtgCode, BOM.RoutingsOperationInputOutput.U_ItemType, BOM.RoutingsOperationInputOutput.U_BaseLine));
                    }
                }
                if (lineToDelList.Any())
                {
                    // Answer 1 is Yes. On No the method returns before any row is deleted, and
                    // because the document was never written back, the form keeps its data.
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_RemoveBoundPhantomOper"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                    {
                        foreach (var item in lineToDelList)
                        {
                            // The base line is matched against U_LineNum in BOM.Items, and a line
                            // with no match is skipped.
                            var phantom = BOM.Items.FirstOrDefault(p => p.U_LineNum == item);
                            if (phantom != null)
                            {
                                // If no BOM code is found for the item and revision, no operations
                                // or relations are touched for this line.
                                var phantomBOMCode = Technology.GetBomCode("", phantom.U_ItemCode, phantom.U_Revision);
                                if (!string.IsNullOrEmpty(phantomBOMCode))
                                {
                                    // Only operations of the same routing operation that are bound
                                    // to this phantom's BOM are reset to no relation, with their
                                    // overlay code, id and quantity cleared.
                                    foreach (var op in BOM.RoutingOperations.Where(p => p.U_RtgOprCode == rtgOprCode && p.U_PhantomBOMCode == phantomBOMCode))
                                    {
                                        op.U_HasRelations = YesNoType.No;
                                        op.U_RelationType = OperationRelationType.None;

                                        op.U_PhantomBOMCode = string.Empty;
                                        op.U_OprOverlayCode = string.Empty;
                                        op.U_OprOverlayId = 0;
                                        op.U_OprOverlayQty = 0;
                                    }
                                    var rowIndexesToDeleteRelation = new List<int>();
                                    // Relation rows are matched only by phantom item code, across
                                    // all routing operations.
                                    for (int i = 0; i < BOM.RoutingsOperationRelation.Count; i++)
                                    {
                                        BOM.RoutingsOperationRelation.SetCurrentLine(i);
                                        if (BOM.RoutingsOperationRelation.U_PhantomItemCode == phantom.U_ItemCode)
                                        {
                                            rowIndexesToDeleteRelation.Add(i);
                                        }
                                    }
                                    // These indexes are removed from the highest down, so each
                                    // removal leaves the indexes still to be removed pointing at
                                    // the rows that matched the phantom item code.
                                    rowIndexesToDeleteRelation.Reverse();
                                    foreach (var rIdx in rowIndexesToDeleteRelation)
                                    {
                                        BOM.RoutingsOperationRelation.DelRowAtPos(rIdx);
                                    }
                                }
                            }
                        }
                    }
                    else return;
                }
                // The indexes were collected in ascending order, so rows 2 and 5 are deleted as 5
                // then 2, and row 2 is still in place when its turn comes.
                rowIndexToDeleteList.Reverse();
                foreach (var rIdx in rowIndexToDeleteList)
                {
                    BOM.RoutingsOperationInputOutput.DelRowAtPos(rIdx);
                }
                // This runs after the deletion, so the removed lines no longer count in the split.
                CalculateRatioAuto(BOM, componentsWithRelation);
                (BOM as API.Documents.BillOfMaterials.IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);


                // The grid's table is rebuilt from the BOM14 database source that was just loaded
                // from the document. The conditions keep only rows with the same routing,
                // operation and routing-operation codes and direction "I".
                var inDT = form.DataSources.DataTables.Item("OBSelIN");

                var conditionsIN = new Dictionary<string, string>();
                conditionsIN.Add("U_RtgCode", rtgCodeToDel);
                conditionsIN.Add("U_OprCode", oprCodeToDel);
                conditionsIN.Add("U_RtgOprCode", rtgOprCode.ToString());
                conditionsIN.Add("U_Direction", "I");

                var dbInIO = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");


                // The table is cleared first so that the copy does not add rows next to the ones
                // left from before the deletion.
                inDT.Rows.Clear();

                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(inDT, dbInIO, conditionsIN);

                RefreshSelectedRouting(form, false);


                // The copied rows hold no sequence or item name, so both are looked up in the BOM
                // by item type. Rows whose type is not CP, SC, PH or IT keep the values as copied.
                for (int i = 0; i < inDT.Rows.Count; i++)
                {
                    string itemCode = inDT.GetValue("U_ItemCode", i);
                    string itemType = inDT.GetValue("U_ItemType", i);
                    int baseLine = inDT.GetValue("U_BaseLine", i);
                    switch (itemType)
                    {
                        case "CP":
                            var sequenceCP = GetSequence(BOM, baseLine, itemCode, itemType);
                            inDT.SetValue("U_Sequence", i, sequenceCP.Item1.ToString());
                            inDT.SetValue("ItemName", i, sequenceCP.Item2.ToString());
                            break;
                        case "SC":
                            var sequenceSC = GetSequence(BOM, baseLine, itemCode, itemType);
                            inDT.SetValue("U_Sequence", i, sequenceSC.Item1.ToString());
                            inDT.SetValue("ItemName", i, sequenceSC.Item2.ToString());
                            break;
                        case "PH":
                            var sequencePH = GetSequence(BOM, baseLine, itemCode, itemType);
                            inDT.SetValue("U_Sequence", i, sequencePH.Item1.ToString());
                            inDT.SetValue("ItemName", i, sequencePH.Item2.ToString());
                            break;
                        case "IT":
                            var sequenceIT = GetSequence(BOM, baseLine, itemCode, itemType);
                            inDT.SetValue("U_Sequence", i, sequenceIT.Item1.ToString());
                            inDT.SetValue("ItemName", i, sequenceIT.Item2.ToString());
                            break;
                        default:
                            break;
                    }
                }


                // Only a form in OK mode is switched to update mode, which marks the change for
                // saving. Forms in any other mode keep their mode.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Splits the quantity of each listed component evenly over its remaining input/output
        /// lines. Each key is (routing code, item type, base line), and it does nothing if
        /// automatic ratio calculation is off.
        /// </summary>
        private void CalculateRatioAuto(API.Documents.BillOfMaterials.IBillOfMaterial bom, List<Tuple<string, CylaLia.ProcessForce.API.Enumerators.ManufacturingComponentType, int>> ratiosToCalculate)
        {
            if (!CylaLia.Core.DI.Tools.ItemUtils.CanAutoCalcRatio(""))
                return;
            foreach (var ratioToCalculate in ratiosToCalculate)
            {
                // Only filled rows count. Lines of the same component under other routings are
                // left out.
                var componentList = bom.RoutingsOperationInputOutput.Where(q => (q as API.Documents.BillOfMaterials.BillOfMaterialRoutingOperationInputOutput).IsRowFilled() &&
                q.U_RtgCode == ratioToCalculate.Item1 && q.U_ItemType == ratioToCalculate.Item2 && q.U_BaseLine == ratioToCalculate.Item3).ToList();
                var linesCount = componentList.Count();
                if (linesCount == 0)
                    continue;

                var component = componentList.FirstOrDefault();
                if (component == null)
                    continue;
                // This is the number of decimals used for flooring and rounding the ratios and
                // quantities.
                var sumQtyDec = CylaLia.Core.DI.Tools.ItemUtils.GetQuantity_Precision("");
                var sumQty = (decimal)(GetFullQuantityOfMOComponent(bom, component.U_ItemType.ToString(), component.U_BaseLine));
                // For example, with 3 lines and 2 decimals, if 1/3 floors to 0.33 and the total
                // quantity is 10, then each share is 3.30.
                var ratio = CylaLia.Core.DI.Tools.ItemUtils.FloorValueToPrecision((decimal)(1.0d / linesCount), sumQtyDec);
                var qty = CylaLia.Core.DI.Tools.ItemUtils.FloorValueToPrecision(sumQty * ratio, sumQtyDec);


                // These running remainders start at the whole ratio (1) and the whole quantity,
                // and each line subtracts its share from them. In the example they end at 0.01 and
                // 0.10, so the last line gets 0.34 and 3.40, and the lines still add up to 1 and
                // 10.
                var sumRatios = 1M;
                var sumSumQty = sumQty;
                int i = 0;
                // Ordering by U_RtgOprCode decides which line is last, so the line with the
                // highest routing-operation code takes the remainder.
                foreach (var component2 in componentList.OrderBy(x => x.U_RtgOprCode).ToList())
                {
                    i++;
                    bool last = i == linesCount;

                    sumRatios -= ratio;
                    component2.U_Ratio = (double)(ratio + (last ? sumRatios : 0));
                    sumSumQty -= qty;
                    component2.U_Quantity = (double)Math.Round(qty + (last ? sumSumQty : 0), sumQtyDec);

                }
            }
        }

        /// <summary>
        /// Returns the sequence and item name of the component with this line number and item code.
        /// The type code picks the collection searched: IT searches Items, CP CoProducts, SC Scraps
        /// and PH Phantoms.
        /// </summary>
        private Tuple<int, string> GetSequence(API.Documents.BillOfMaterials.IBillOfMaterial bom, int linenUm, string itemCode, string typ)
        {
            switch (typ)
            {
                case "IT":
                    var itItem = bom.Items.FirstOrDefault(p => p.U_LineNum == linenUm && p.U_ItemCode == itemCode);
                    // A missing component gives a status-bar warning and the placeholder (0,
                    // "???") instead of an exception.
                    if (itItem == null)
                    {
                        ShowErrorMessage(ManufacturingComponentType.ItemResource, itemCode, linenUm);
                        return new Tuple<int, string>((0), "???");
                    }
                    return new Tuple<int, string>(itItem.U_Sequence, itItem.DS_ItemName);

                case "CP":
                    var coproduct = bom.CoProducts.FirstOrDefault(p => p.U_LineNum == linenUm && p.U_ItemCode == itemCode);
                    if (coproduct == null)
                    {
                        ShowErrorMessage(ManufacturingComponentType.Coproduct, itemCode, linenUm);
                        return new Tuple<int, string>((0), "???");
                    }
                    return new Tuple<int, string>(coproduct.U_Sequence, coproduct.DS_ItemName);

                case "SC":
                    var scrap = bom.Scraps.FirstOrDefault(p => p.U_LineNum == linenUm && p.U_ItemCode == itemCode);
                    if (scrap == null)
                    {
                        ShowErrorMessage(ManufacturingComponentType.Scrap, itemCode, linenUm);
                        return new Tuple<int, string>((0), "???");
                    }
                    return new Tuple<int, string>(scrap.U_Sequence, scrap.DS_ItemName);

                case "PH":
                    var phantom = bom.Phantoms.FirstOrDefault(p => p.U_LineNum == linenUm && p.U_ItemCode == itemCode);
                    if (phantom == null)
                    {
                        ShowErrorMessage(ManufacturingComponentType.Phantom, itemCode, linenUm);
                        return new Tuple<int, string>((0), "???");
                    }
                    return new Tuple<int, string>(phantom.U_Sequence, phantom.DS_ItemName);

                default:
                    // An unknown type code returns the placeholder without any warning.
                    return new Tuple<int, string>((0), "???");

            }
        }

        /// <summary>
        /// Shows a status-bar warning that a component of the given type, item code and line number
        /// could not be found for an operation. GetSequence calls it only with the four types
        /// handled here.
        /// </summary>
        private void ShowErrorMessage(CylaLia.ProcessForce.API.Enumerators.ManufacturingComponentType componentType, string itemCode, int lineNum)
        {
            var trCode = string.Empty;
            switch (componentType)
            {
                case ManufacturingComponentType.ItemResource:
                    trCode = "DORBEFEN_BOM_MOR_Item";
                    break;
                case ManufacturingComponentType.Coproduct:
                    trCode = "DORBEFEN_BOM_MOR_Coproduct";
                    break;
                case ManufacturingComponentType.Scrap:
                    trCode = "DORBEFEN_BOM_MOR_Scrap";
                    break;
                case ManufacturingComponentType.Phantom:
                    trCode = "DORBEFEN_BOM_MOR_Phantom";
                    break;
            }
            // The translated component label, the item code and the line number are passed as
            // arguments to the message text. It is shown briefly, as a warning rather than an
            // error.
            var msg = Translation.GetTranslatedMessage("DORBEFEN_BOM_OperationBindEror", new object[] { Translation.GetTranslatedMessage(trCode), itemCode, lineNum });
            ConnectionHolder.Application.StatusBar.SetText(msg, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
        }


    }
}
