/*
 * Removes input or output components from one routing operation of the bill of materials form and
 * rebuilds the grid that lists them. Each method loads the form into a bill-of-materials document
 * object and finds the input/output lines that match the grid's routing, operation and
 * routing-operation code plus the chosen IO operation codes. It deletes those lines from last to
 * first, recalculates ratios, writes the document back to the form and refills the grid's data
 * table from the form's database source. Removing inputs can also unbind phantom operations after
 * the user confirms, and both methods unfreeze the form in finally, even on an early return.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using System.Linq;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Clears every row listed in the input grid, not only the selected ones, from the
        /// document's input/output lines of the routing operation shown in that grid.
        /// </summary>
        private void ClarSelectedInItems(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while many lines change; the finally
                // block releases it on every exit path.
                form.Freeze(true);

                Grid grid = form.Items.Item("OBSelInGrd").Specific as Grid;

                // With an empty grid there is nothing to match, and this return still passes
                // through finally.
                if (grid.Rows.Count == 0)
                {
                    return;
                }

                // Edits are made on this in-memory document, so the form itself is untouched until
                // the document is loaded back further down.
                IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OBOM) as IBillOfMaterial;
                bom.LoadFromForm(form);
                var dataTable = grid.DataTable;
                // The routing keys are read from row 0 only and then applied to every row of the
                // grid.
                var idx = 0;
                string rtgCode = dataTable.GetValue("U_RtgCode", idx);
                string prCode = dataTable.GetValue("U_OprCode", idx);
                int rtgOprCode = dataTable.GetValue("U_RtgOprCode", idx);


                // These IO operation codes identify which document lines belong to the grid; a
                // line must also match all three routing keys.
                List<int> rowsIn = new List<int>();

                for (int i = 0; i < grid.Rows.Count; i++)
                {
                    int ioOprCode = dataTable.GetValue("U_IOOprCode", i);
                    rowsIn.Add(ioOprCode);
                }

                var toDel = new List<int>();
                var currentRowsSelectedList = new List<Tuple<string, ManufacturingComponentType, int>>();
                var phatomRtgOperBaseLines = new List<int>();
                // Each document line is checked against all four keys; matching lines are queued
                // for deletion by position, and lines whose item is a phantom also record their
                // base line.
                for (int i = 0; i < bom.RoutingsOperationInputOutput.Count; i++)
                {
                    bom.RoutingsOperationInputOutput.SetCurrentLine(i);
                    if (bom.RoutingsOperationInputOutput.U_RtgCode == rtgCode
                        && bom.RoutingsOperationInputOutput.U_OprCode == prCode
                        && bom.RoutingsOperationInputOutput.U_RtgOprCode == rtgOprCode
                        && rowsIn.Contains(bom.RoutingsOperationInputOutput.U_IOOprCode))
                    {
                        if (CostingTools.IsPhantom(string.Empty,bom.RoutingsOperationInputOutput.U_ItemCode))
                        {
                            phatomRtgOperBaseLines.Add(bom.RoutingsOperationInputOutput.U_BaseLine);
                        }
                        toDel.Add(i);
                        // The routing code, item type and base line of each removed line are kept
                        // so CalculateRatioAuto can adjust ratios for exactly these components.
                        currentRowsSelectedList.Add(Tuple.Create(bom.RoutingsOperationInputOutput.U_RtgCode,
                            bom.RoutingsOperationInputOutput.U_ItemType,
                            bom.RoutingsOperationInputOutput.U_BaseLine));
                    }
                }
                if (phatomRtgOperBaseLines.Any() )
                {
                    // The first button is Yes, so a result of 1 means confirmed; choosing No
                    // returns before anything is deleted or loaded back, so neither the document
                    // nor the form changes.
                    if (ConnectionHolder.Application.MessageBox(
                         Translation.GetTranslatedMessage("DORBEFEN_RemoveBoundPhantomOper")
                       ,1,Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1)
                    {
                        foreach (var itemBaseLine in phatomRtgOperBaseLines)
                        {
                            // The base line of the removed IO line is matched to the item's
                            // U_LineNum; if no item has that line number, the phantom is skipped.
                            var item = bom.Items.FirstOrDefault(p => p.U_LineNum == itemBaseLine);

                            if (item != null)
                            {
                                // The phantom's own BOM code is looked up by item code and
                                // revision; an empty result means there is nothing bound to
                                // unbind.
                                var phantomBOMCode = CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomCode(string.Empty, item.U_ItemCode, item.U_Revision);

                                if (!string.IsNullOrEmpty(phantomBOMCode))
                                {
                                    // Only operations of this routing operation that point at that
                                    // phantom BOM are reset: relations, relation type, phantom BOM
                                    // code and overlay code, id and quantity are all cleared.
                                    foreach (var oper in bom.RoutingOperations.Where(p => p.U_RtgOprCode == rtgOprCode && p.U_PhantomBOMCode == phantomBOMCode))
                                    {
                                        oper.U_HasRelations = YesNoType.ytNo;
                                        oper.U_RelationType = OperationRelationType.None;
                                        oper.U_PhantomBOMCode = string.Empty;
                                        oper.U_OprOverlayCode = string.Empty;
                                        oper.U_OprOverlayId = 0;
                                        oper.U_OprOverlayQty = 0;
                                    }

                                    var phantomItemRowIdx = new List<int>();
                                    // Relation rows are gathered by phantom item code alone, so
                                    // matching rows of any routing are removed.
                                    for (int i = 0; i < bom.RoutingsOperationRelation.Count; i++)
                                    {
                                        bom.RoutingsOperationRelation.SetCurrentLine(i);
                                        if (bom.RoutingsOperationRelation.U_PhantomItemCode == item.U_ItemCode)
                                        {
                                            phantomItemRowIdx.Add(i);
                                        }
                                    }

                                    // Deleting from the highest index down keeps the remaining
                                    // indices valid.
                                    phantomItemRowIdx.Reverse();
                                    foreach (var index in phantomItemRowIdx)
                                    {
                                        bom.RoutingsOperationRelation.DelRowAtPos(index);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }

                // Same reverse order for the IO lines: for positions 1, 3 and 4, deleting 1 first
                // would shift the others to 2 and 3, so 4, 3 and 1 are removed instead.
                toDel.Reverse();

                foreach (var r in toDel)
                {
                    bom.RoutingsOperationInputOutput.DelRowAtPos(r);
                }

                // Ratios are recalculated after the deletions, using the keys collected for the
                // removed lines.
                CalculateRatioAuto(bom, currentRowsSelectedList);

                (bom as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);

                var dt = form.DataSources.DataTables.Item("OBSelIN");
                // The grid's data table is emptied first so the copy below replaces its rows
                // rather than adding to them.
                dt.Rows.Clear();
                Dictionary<string, string> dictInner = new Dictionary<string, string>();
                dictInner.Add("U_RtgCode", rtgCode);
                dictInner.Add("U_OprCode", prCode);
                dictInner.Add("U_RtgOprCode", rtgOprCode.ToString());
                dictInner.Add("U_Direction", "I");
                var dbUoMds = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, dbUoMds, dictInner);
                // The selected routing is refreshed only here, after input removal; the output
                // method does not call it.
                RefreshSelectedRouting(form, false);
                // Switching from OK to update mode makes the form treat the removals as unsaved
                // changes.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Removes only the rows selected in the output grid from the document's input/output
        /// lines, then refills that grid and its sequence and name columns.
        /// </summary>
        private void DelItemToSelectedItemsOUT(Form form)
        {
            try
            {
                form.Freeze(true);

                Grid grid = form.Items.Item("OBSelOutGr").Specific as Grid;

                if (grid.Rows.Count == 0)
                {
                    return;
                }

                // Unlike the input method, nothing is removed without a selection; the user gets
                // an error in the status bar instead.
                if (grid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OBOM) as IBillOfMaterial;
                bom.LoadFromForm(form);
                var dataTable = grid.DataTable;
                // The routing keys come from the first row in selection order, converted from a
                // grid row to its data table row index.
                var idx = grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(0, BoOrderType.ot_SelectionOrder));
                string rtgCode = dataTable.GetValue("U_RtgCode", idx);
                string prCode = dataTable.GetValue("U_OprCode", idx);
                int rtgOprCode = dataTable.GetValue("U_RtgOprCode", idx);

                List<int> rowsIn = new List<int>();

                for (int i = 0; i < grid.Rows.SelectedRows.Count; i++)
                {
                    // Each selected grid row is mapped to its data table row before its IO
                    // operation code is read.
                    var idxIn = grid.GetDataTableRowIndex(grid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));
                    int ioOprCode = dataTable.GetValue("U_IOOprCode", idxIn);
                    rowsIn.Add(ioOprCode);
                }

                var toDel = new List<int>();
                var currentRowsSelectedList = new List<Tuple<string, ManufacturingComponentType, int>>();
                // Matching uses the same four keys as the input method, but no phantom check or
                // confirmation is made for outputs.
                for (int i = 0; i < bom.RoutingsOperationInputOutput.Count; i++)
                {
                    bom.RoutingsOperationInputOutput.SetCurrentLine(i);
                    if (bom.RoutingsOperationInputOutput.U_RtgCode == rtgCode
                        && bom.RoutingsOperationInputOutput.U_OprCode == prCode
                        && bom.RoutingsOperationInputOutput.U_RtgOprCode == rtgOprCode
                        && rowsIn.Contains(bom.RoutingsOperationInputOutput.U_IOOprCode))
                    {
                        toDel.Add(i);
                        currentRowsSelectedList.Add(Tuple.Create(bom.RoutingsOperationInputOutput.U_RtgCode,
                            bom.RoutingsOperationInputOutput.U_ItemType,
                            bom.RoutingsOperationInputOutput.U_BaseLine));
                    }
                }

                // Deletion runs from the highest position down so earlier positions are not
                // shifted.
                toDel.Reverse();

                foreach (var r in toDel)
                {
                    bom.RoutingsOperationInputOutput.DelRowAtPos(r);
                }
                CalculateRatioAuto(bom, currentRowsSelectedList);
                (bom as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);

                var dt = form.DataSources.DataTables.Item("OBSelOut");
                Dictionary<string, string> dictInner = new Dictionary<string, string>();
                dictInner.Add("U_RtgCode", rtgCode);
                dictInner.Add("U_OprCode", prCode);
                dictInner.Add("U_RtgOprCode", rtgOprCode.ToString());
                dictInner.Add("U_Direction", "O");
                var dbUoMds = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");
                dt.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, dbUoMds, dictInner);

                // After the refill, each row gets its sequence and name from GetSequence, which is
                // given the document, base line, item code and item type.
                var rowsCount = dt.Rows.Count;
                for (int i = 0; i < rowsCount; i++)
                {
                    string itemCode = dt.GetValue("U_ItemCode", i);
                    string itemType = dt.GetValue("U_ItemType", i);
                    int baseLine = dt.GetValue("U_BaseLine", i);
                    // The four types CP, SC, PH and IT are handled identically; rows of any other
                    // type keep the values copied from the data source.
                    switch (itemType)
                    {
                        case "CP":
                            var prod = GetSequence(bom, baseLine, itemCode, itemType);
                            dt.SetValue("U_Sequence", i, prod.Item1.ToString());
                            dt.SetValue("ItemName", i, prod.Item2.ToString());
                            break;
                        case "SC":
                            var resource = GetSequence(bom, baseLine, itemCode, itemType);
                            dt.SetValue("U_Sequence", i, resource.Item1.ToString());
                            dt.SetValue("ItemName", i, resource.Item2.ToString());
                            break;
                        case "PH":
                            var ph = GetSequence(bom, baseLine, itemCode, itemType);
                            dt.SetValue("U_Sequence", i, ph.Item1.ToString());
                            dt.SetValue("ItemName", i, ph.Item2.ToString());
                            break;
                        case "IT":
                            var item = GetSequence(bom, baseLine, itemCode, itemType);
                            dt.SetValue("U_Sequence", i, item.Item1.ToString());
                            dt.SetValue("ItemName", i, item.Item2.ToString());
                            break;
                        default:
                            break;
                    }
                }
                // As in the input method, OK mode becomes update mode so the deletions must be
                // saved.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
