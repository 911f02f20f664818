/*
 * Adds the rows picked in the input grid to the bill of materials as input lines of the chosen
 * routing operation, then refreshes the grid of selected inputs. The method checks that a routing,
 * an operation and at least one grid row are selected. It then loads the document from the form
 * and appends one input line per selected row, giving each line the share of ratio not yet used.
 * After that, CalculateRatioAuto rebalances the touched groups, the document is written back to
 * the form, and the output data table is refilled for that operation with a sequence and name from
 * GetSequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {       
        private void AddItemToSelectedItemsIN(Form form)
        {
            Items items = form.Items;
            Item oInputItem = items.Item("OBInptGrd");
            Grid oInputGrid = oInputItem.Specific as Grid;
            Item oOutputItem = items.Item("OBSelInGrd");
            Grid oOutputGrid = oOutputItem.Specific as Grid;
            try
            {
                // Freezing pairs with the unfreeze in finally, so each early return below still
                // leaves the form unfrozen and the COM objects released.
                form.Freeze(true);
                UserDataSource oRtgOpr = form.DataSources.UserDataSources.Item("RtgOprDS");
                // A routing must be chosen before an operation. Each failed check only shows a
                // status bar error and returns without touching the document.
                if (string.IsNullOrEmpty(form.DataSources.UserDataSources.Item("OBRtgUDS").Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectRoutingFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                if (string.IsNullOrEmpty(oRtgOpr.Value))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectOperationFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                if (oInputGrid.Rows.SelectedRows.Count == 0)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_SelectItemFirst"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                    return;
                }

                // The document is built from the form's data sources, so the new lines extend what
                // is on screen, including unsaved edits, not a record read from the database.
                IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials_ObjectType) as IBillOfMaterial;
                (bom as UIUDOBean).LoadFromForm(form);

                List<Tuple<string, ManufacturingComponentType, int>> listToClear = new List<Tuple<string, ManufacturingComponentType, int>>();

                // The operation value is read as "routing;operation". For example, "R01; 20" gives
                // rtgCode "R01" and rtgOprCode 20. A value without ';' or with a non-numeric
                // second part throws here.
                string[] rtgValues = oRtgOpr.Value.Split(';');
                string rtgCode = rtgValues[0];
                int rtgOprCode = Convert.ToInt32(rtgValues[1].Trim());
                // Moves to the last line. If that line is already filled, a blank one is appended,
                // so the first selected item never overwrites existing data.
                bom.RoutingsOperationInputOutput.SetCurrentLine(bom.RoutingsOperationInputOutput.Count - 1);

                if ((bom.RoutingsOperationInputOutput as ChildBeans).IsRowFilled())
                {
                    bom.RoutingsOperationInputOutput.Add();
                }

                var oInputs = oInputGrid.DataTable;
                for (int i = 0; i < oInputGrid.Rows.SelectedRows.Count; i++)
                {
                    // Maps each selected grid row to its data table row, because the two indexes
                    // can differ. Rows are taken in the order they were selected.
                    int rowIndex = oInputGrid.GetDataTableRowIndex(oInputGrid.Rows.SelectedRows.Item(i, BoOrderType.ot_SelectionOrder));
                    string itemCode = oInputs.GetValue("U_ItemCode", rowIndex);
                    int baseLine = oInputs.GetValue("U_BaseLine", rowIndex);
                    string itemType = oInputs.GetValue("ItemType", rowIndex);
                    // Any type code other than the four listed stays IT.
                    ManufacturingComponentType eItemType = ManufacturingComponentType.IT;
                    switch (itemType)
                    {
                        case "CP":
                            eItemType = ManufacturingComponentType.CP;
                            break;
                        case "SC":
                            eItemType = ManufacturingComponentType.SC;
                            break;
                        case "PH":
                            eItemType = ManufacturingComponentType.PH;
                            break;
                        case "IT":
                            eItemType = ManufacturingComponentType.IT;
                            break;
                    }

                    // Takes the operation code of the routing operation matching both parsed
                    // codes. If no operation matches, this dereferences null and throws.
                    string rtgOpr = bom.RoutingOperations.FirstOrDefault(p => p.U_RtgCode == rtgCode && p.U_RtgOprCode == rtgOprCode).U_OprCode;
                    // Sums the ratio already given to this component (same type, base line and
                    // routing) across all operations. For example, existing lines of 0.4 and 0.3
                    // give 0.7, so the new line gets 0.3 and 30% of the component's full quantity.
                    // A sum above 1 or below 0 gives ratio and quantity 0.
                    double ratio = bom.RoutingsOperationInputOutput.Where(x => x.U_ItemType == eItemType && x.U_BaseLine == baseLine && x.U_RtgCode == rtgCode).Sum(q => q.U_Ratio);

                    bom.RoutingsOperationInputOutput.U_RtgCode = rtgCode;
                    bom.RoutingsOperationInputOutput.U_OprCode = rtgOpr;
                    bom.RoutingsOperationInputOutput.U_RtgOprCode = rtgOprCode;
                    bom.RoutingsOperationInputOutput.U_ItemCode = itemCode;
                    bom.RoutingsOperationInputOutput.U_Direction = ItemDirection.I;
                    bom.RoutingsOperationInputOutput.U_BaseLine = baseLine;
                    bom.RoutingsOperationInputOutput.U_ItemType = eItemType;
                    bom.RoutingsOperationInputOutput.U_Ratio = ratio > 1 || ratio < 0 ? 0 : (1 - ratio);
                    bom.RoutingsOperationInputOutput.U_Quantity = ratio > 1 || ratio < 0 ? 0 : bom.GetFullQuantityOfMOComponent(itemType, baseLine) * (1 - ratio);
                    // Records the routing, type and base line group so CalculateRatioAuto can
                    // rebalance every group changed by this call.
                    listToClear.Add(Tuple.Create(bom.RoutingsOperationInputOutput.U_RtgCode, bom.RoutingsOperationInputOutput.U_ItemType, bom.RoutingsOperationInputOutput.U_BaseLine));

                    // Appends a blank line after filling the current one, so the next iteration
                    // writes into a fresh line.
                    bom.RoutingsOperationInputOutput.Add();
                }

                CalculateRatioAuto(bom, listToClear);

                (bom as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);
                // OBSelIN backs the grid of inputs already assigned to the operation. It is
                // rebuilt from the updated @DORBEFEN_BOM14 data source rather than patched row by
                // row.
                DataTable outputs = form.DataSources.DataTables.Item("OBSelIN");

                // Limits the copied rows to this routing, this operation and input direction only.
                Dictionary<string, string> columnFilter = new Dictionary<string, string>();
                columnFilter.Add("U_RtgCode", rtgCode);
                columnFilter.Add("U_RtgOprCode", rtgOprCode.ToString());
                columnFilter.Add("U_Direction", "I");
                DBDataSource dbInputOutputSource;
                dbInputOutputSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");
                // Cleared first so the copy does not append to rows from an earlier refresh.
                outputs.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(outputs, dbInputOutputSource, columnFilter);
                int rowCount = outputs.Rows.Count;
                for (int i = 0; i < rowCount; i++)
                {
                    string itemCode = outputs.GetValue("U_ItemCode", i);
                    int baseLine = outputs.GetValue("U_BaseLine", i);
                    string itemType = outputs.GetValue("U_ItemType", i);
                    // All four known types fill the sequence and item name from GetSequence in the
                    // same way. Rows with any other type keep the values copied from the data
                    // source.
                    switch (itemType)
                    {
                        case "CP":
                            var sequence = GetSequence(bom, baseLine, itemCode, itemType);
                            outputs.SetValue("U_Sequence", i, sequence.Item1.ToString());
                            outputs.SetValue("ItemName", i, sequence.Item2.ToString());
                            break;
                        case "SC":
                            var sequenceSC = GetSequence(bom, baseLine, itemCode, itemType);
                            outputs.SetValue("U_Sequence", i, sequenceSC.Item1.ToString());
                            outputs.SetValue("ItemName", i, sequenceSC.Item2.ToString());
                            break;
                        case "PH":
                            var sequencePH = GetSequence(bom, baseLine, itemCode, itemType);
                            outputs.SetValue("U_Sequence", i, sequencePH.Item1.ToString());
                            outputs.SetValue("ItemName", i, sequencePH.Item2.ToString());
                            break;
                        case "IT":
                            var sequenceIT = GetSequence(bom, baseLine, itemCode, itemType);
                            outputs.SetValue("U_Sequence", i, sequenceIT.Item1.ToString());
                            outputs.SetValue("ItemName", i, sequenceIT.Item2.ToString());
                            break;
                    }
                }

                // Switching an unchanged form to update mode lets the added lines be saved.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(oOutputGrid, oOutputItem, oInputGrid, oInputItem, items);
            }
        }
    }
}
