/*
 * Handles choose-from-list selections on the schedule results form and pushes quantity changes
 * down a tree of manufacturing orders. Routing and warehouse picks are written both to the order
 * held in the form's "Model" resource and to the "Data" grid table. Both writes use the same row
 * index, so the model's result list and the table rows must stay in the same order. Range pickers
 * for order number, item and resource copy the first selected value into a user data source.
 * UpdateQtyForModel changes a parent order's quantity and then calls itself for each order listing
 * that parent in Parents.
 */
using System.Drawing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tools.Schedule;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        #region Handlers

        private void UnmarkOriginalDeliveryDateTimeOnRed(Grid grd, int row, int colNumber)
        {
            // Restores the cell by copying the font colour of the column to its left, so it relies
            // on that neighbouring cell still having the unmarked colour.
            var originalColor = grd.CommonSetting.GetCellFontColor(row, colNumber - 1);
            grd.CommonSetting.SetCellFontColor(row, colNumber, originalColor);
            grd.CommonSetting.SetCellFontStyle(row, colNumber, BoFontStyle.fs_Plain);
        }

        private void MarkOriginalDeliveryDateTimeOnRed(Grid grd, int row, int colNumber)
        {
            Color color = Color.FromArgb(255, 0, 0);
            // Packs the colour as an integer with red in the low byte, green next and blue above
            // that. For (255, 0, 0) this gives 255.
            var red = color.R | (color.G << 8) | (color.B << 16);
            grd.CommonSetting.SetCellFontColor(row, colNumber, red);
            grd.CommonSetting.SetCellFontStyle(row, colNumber, BoFontStyle.fs_Bold);
        }

        [PostSharp.Patterns.Diagnostics.LogAttribute]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "RtgCodeCFL")
            {
                // Nothing is changed when SelectedObjects is null. Only the first selected row
                // (index 0) is read.
                DataTable selectedRow = itemEvent.CFL_Event.SelectedObjects;
                if (selectedRow != null)
                {
                    ScheduleResultModel scheduleResultModel = (ScheduleResultModel)FormDataHolder.GetResource(FormUID, "Model");
                    var gridDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // Maps the visible grid row in item "9" to its data table row, in case the two
                    // differ. That index then picks the order from the model's Results list.
                    int row = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    IManufacturingOrder order = scheduleResultModel.Results.Results[row];
                    // Sets the routing on the model order first; the grid table below receives the
                    // same value.
                    order.U_RtgCode = selectedRow.GetValue("U_RtgCode", 0);
                    // The grid's data table is written at the same mapped index, so both
                    // the model order and the grid cell are updated to keep them in step.
                    gridDataTable.SetValue("Routing", row, selectedRow.GetValue("U_RtgCode", 0));
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "WarehouseCFL")
            {
                DataTable selectedRow = itemEvent.CFL_Event.SelectedObjects;
                if (selectedRow != null)
                {
                    ScheduleResultModel scheduleResultModel = (ScheduleResultModel)FormDataHolder.GetResource(FormUID, "Model");
                    var gridDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                    // Uses the same row mapping as the routing case, so model and grid change
                    // together.
                    int row = (itemEvent.CurrentForm.Items.Item("9").Specific as Grid).GetDataTableRowIndex(itemEvent.Row);
                    IManufacturingOrder order = scheduleResultModel.Results.Results[row];
                    order.U_Warehouse = selectedRow.GetValue("WhsCode", 0);
                    gridDataTable.SetValue("Warehouse", row, selectedRow.GetValue("WhsCode", 0));
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_ManufacOrd_From")
            {
                // The range pickers also require at least one selected row, and take only row 0.
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    // The DocNum is read as an int and stored as text in the "morNo_f" field.
                    int morNumber = itemEvent.CFL_Event.SelectedObjects.GetValue("DocNum", 0);

                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("morNo_f").Value = morNumber.ToString();
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_ManufacOrd_To")
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    int morNumber = itemEvent.CFL_Event.SelectedObjects.GetValue("DocNum", 0);

                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("morNo_t").Value = morNumber.ToString();
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_ItemCode_From")
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    string itemCode = itemEvent.CFL_Event.SelectedObjects.GetValue("ItemCode", 0);

                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("item_f").Value = itemCode;
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_ItemCode_To")
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    string itemCode = itemEvent.CFL_Event.SelectedObjects.GetValue("ItemCode", 0);

                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("item_t").Value = itemCode;
                }
            }
            else if(itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_ResourceCode_From")
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    // Reads the resource code from U_RscCode; the matching "To" branch below
                    // writes the same field into "rscNo_t".
                    string rescode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);

                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("rscNo_f").Value = rescode;
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "DORBEFEN_ResourceCode_To")
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    string rescode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);

                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("rscNo_t").Value = rescode;
                }
            }
        }
        #endregion Handlers

        void UpdateQtyForModel(double newQty, IManufacturingOrder ParentMor, ScheduleResultModel model, SAPbouiCOM.DataTable datatable)
        {
            // The ratio is taken before U_Quantity is overwritten. For example, going from 100 to
            // 150 gives 1.5. Children with no matching component line are then scaled by that
            // factor.
            double coeff = (newQty / ParentMor.U_Quantity);
            // The U_MrpInSemiCr config flag becomes a case-insensitive "Y" test and is passed to
            // GetSubChildQty.
            var SumSemiFG = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_MrpInSemiCr")
                .Equals("Y", StringComparison.InvariantCultureIgnoreCase);


            // The parent keeps the first value returned by GetSubChildQty. The grid row below is
            // still given newQty itself.
            ParentMor.U_Quantity = ItemUtils.Technology.GetSubChildQty(String.Empty, ParentMor.U_ItemCode, newQty, SumSemiFG,false).First();

            // Formulas are recalculated only when the order reports that a recalculation is
            // needed.
            if (((IExtendedUDO)ParentMor).RecalcRequired())
            {
                ((IExtendedUDO)ParentMor).RecalcFormulasNew();
            }
            // Finds the grid row by the order's position in Results, which assumes the table rows
            // are in the same order.
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("Quantity", index, newQty);
            // The U_SumSemiFG flag chooses how a child's quantity is taken from the parent's
            // matching component lines.
            var SumSemiFG2 = QueryManager.ExecuteSimpleQuery<string>(ParentMor.Token, "@DORBEFEN_CONFIG", "U_SumSemiFG")
              .Equals("Y", StringComparison.InvariantCultureIgnoreCase);

            // Child orders are those whose Parents list holds this exact parent instance. The cast
            // to the concrete ManufacturingOrder gives access to Parents.
            foreach (var item in model.Results.Results.Where(p => (p as global::CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).Parents.Any(r => r == ParentMor)))
            {
                // Each recursive call repeats the whole process for the child, so changes reach
                // grandchildren and deeper levels.
                if (SumSemiFG2)
                {
                    if (ParentMor.Items.Any(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision))
                    {
                        // With summing on, every parent line with the same item code and revision
                        // adds to the child's quantity. For example, results of 4 and 6 give 10.
                        UpdateQtyForModel(ParentMor.Items.Where(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision).Sum(p => p.U_Result), item, model, datatable);
                    }
                    else
                    {
                        // With no matching component line, the child keeps its proportion to the
                        // parent by scaling its current quantity by coeff.
                        UpdateQtyForModel(item.U_Quantity * coeff, item, model, datatable);
                    }
                }
                else
                {
                    if (ParentMor.Items.Any(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision))
                    {
                        // With summing off, only the first matching line's U_Result is used, even
                        // when there are several.
                        var i = ParentMor.Items.First(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision);
                        if (i != null)
                        {
                            UpdateQtyForModel(i.U_Result, item, model, datatable);
                        }
                    }
                    else
                    {
                        // Same proportional fallback as in the summing branch.
                        UpdateQtyForModel(item.U_Quantity * coeff, item, model, datatable);
                    }
                }
            }
        }
    }
}
