/*
 * Handles item events on a form that shows scheduling results for manufacturing orders in a grid
 * backed by the "Data" table. Choose-from-list selections either write a routing or warehouse code
 * into both the in-memory ScheduleResultModel and that table, or copy order, item and resource
 * codes into paired filter fields. Before the routing list opens, its choices are limited to
 * routings available for the row's item and revision. Grid rows are mapped to model results by one
 * shared index, so the model's Results list and the "Data" table must stay in the same order.
 * UpdateQtyForModel sets a parent order's quantity and then walks down to every result that lists
 * that order as a parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Queries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Exception;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Services;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Scheduling.Back;
using CylaLia.ProcessForce.Scheduling.Back.Processor;
using CylaLia.Core;
using CylaLia.Core.UI.Gantt;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Gantt.PFGanttControl.Model.Memento;
using CylaLia.ProcessForce.Gantt.PFGanttControl;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CylaLia.ProcessForce.Utils.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_MORSEMRESH")]
    internal class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Undoes the red marking by copying the font color of the cell in the column to the left
        /// (colNumber - 1) and setting the style back to plain, so colNumber must be at least 1.
        /// </summary>
        private void UnmarkOriginalDeliveryDateTimeOnRed(SAPbouiCOM.Grid grd, int row, int colNumber)
        {
            int currentOriginalQtyColorRGB = grd.CommonSetting.GetCellFontColor(row, colNumber - 1);
            grd.CommonSetting.SetCellFontColor(row, colNumber, (int)currentOriginalQtyColorRGB);
            grd.CommonSetting.SetCellFontStyle(row, colNumber, SAPbouiCOM.BoFontStyle.fs_Plain);
        }
        private void MarkOriginalDeliveryDateTimeOnRed(SAPbouiCOM.Grid grd, int row, int colNumber)
        {
            System.Drawing.Color colToColor = System.Drawing.Color.FromArgb(255, 0, 0);
            // Packs the color into an integer with red in the low byte, green in the next and blue
            // in the third: 255 | 0 << 8 | 0 << 16 = 255.
            int colorToOriginalQtyColorRGB = colToColor.R | colToColor.G << 8 | colToColor.B << 16;
            grd.CommonSetting.SetCellFontColor(row,
                colNumber,
                colorToOriginalQtyColorRGB);
            //bolder column
            grd.CommonSetting.SetCellFontStyle(row, colNumber, SAPbouiCOM.BoFontStyle.fs_Bold);

        }
        /// <summary>
        /// Acts on the list identified by ChooseFromListUID, and only on the first selected row; an
        /// unmatched UID leaves the form unchanged.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "RtgCodeCFL")
            {
                var dataTable = itemEvent.CFL_Event.SelectedObjects;
                // A closed list with no selection has no selected objects, and then nothing is
                // written.
                if (dataTable == null)
                {
                    return;
                }
                ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                SAPbouiCOM.DataTable dtMainDS = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                // Turns the grid row into a data table row, then uses that same index in the
                // model's Results list, which relies on both lists having the same order.
                int Row = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var result = model.Results.Results[Row];
                // Writes the code to the model and to the "Routing" column, so the model and the
                // grid show the same value.
                result.U_RtgCode = dataTable.GetValue("U_RtgCode", 0);
                dtMainDS.SetValue("Routing", Row, dataTable.GetValue("U_RtgCode", 0));
                return;
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == "WarehouseCFL")
            {
                var dataTable = itemEvent.CFL_Event.SelectedObjects;
                if (dataTable == null)
                {
                    return;
                }
                ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                SAPbouiCOM.DataTable dtMainDS = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");

                int Row = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var result = model.Results.Results[Row];
                // Writes WhsCode to the model's warehouse and to the "Warehouse" column, in the
                // same way as the routing branch.
                result.U_Warehouse = dataTable.GetValue("WhsCode", 0);
                dtMainDS.SetValue("Warehouse", Row, dataTable.GetValue("WhsCode", 0));
                return;
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == ("DORBEFEN_ManufacOrd_From"))
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    // The selected order's DocNum is stored as text in the "morNo_f" field; the
                    // "To" branch fills "morNo_t" in the same way.
                    int morId = itemEvent.CFL_Event.SelectedObjects.GetValue("DocNum", 0);
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("morNo_f").Value = morId.ToString();
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == ("DORBEFEN_ManufacOrd_To"))
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    int morId = itemEvent.CFL_Event.SelectedObjects.GetValue("DocNum", 0);
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("morNo_t").Value = morId.ToString();
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == ("DORBEFEN_ItemCode_From"))
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    // The item code from the "From" list goes to "item_f"; the matching "To"
                    // branch fills "item_t".
                    string itemCode = itemEvent.CFL_Event.SelectedObjects.GetValue("ItemCode", 0);
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("item_f").Value = itemCode;
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == ("DORBEFEN_ItemCode_To"))
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    string itemCode = itemEvent.CFL_Event.SelectedObjects.GetValue("ItemCode", 0);
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("item_t").Value = itemCode;
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == ("DORBEFEN_ResourceCode_From"))
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    // The resource code goes into "rscNo_f", and the "To" branch below fills
                    // "rscNo_t".
                    string rscCode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("rscNo_f").Value = rscCode;
                }
            }
            else if (itemEvent.CFL_Event.ChooseFromListUID == ("DORBEFEN_ResourceCode_To"))
            {
                if (itemEvent.CFL_Event.SelectedObjects != null && itemEvent.CFL_Event.SelectedObjects.Rows.Count > 0)
                {
                    string rscCode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_RscCode", 0);
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("rscNo_t").Value = rscCode;
                }
            }
        }

        /// <summary>
        /// Runs before the routing list opens and restricts it to the routings found for the
        /// selected row's item and revision.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "RtgCodeCFL")
            {
                ScheduleResultModel model = FormDataHolder.GetResource(FormUID, "Model");
                SAPbouiCOM.DataTable dtMainDS = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                int Row = (itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid).GetDataTableRowIndex(itemEvent.Row);
                var result = model.Results.Results[Row];
                List<string> AvalibleRouting = GetAvalibleRouting(result.U_ItemCode, result.U_Revision);
                // SetBubbleEvent(false) stops the list from opening when the query finds no
                // routing for this item and revision.
                if (AvalibleRouting.Count == 0) SetBubbleEvent(false);
                SAPbouiCOM.ChooseFromList cfl = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                // Builds one OR condition on U_RtgCode for each available routing, so the list
                // shows only those codes.
                SAPbouiCOM.Conditions conds = ChooseFromListConditionTools.AddOrConditions(AvalibleRouting.ToArray(), "U_RtgCode");
                cfl.SetConditions(conds);
                return;
            }
        }

        /// <summary>
        /// Reads the first field of each record from the routing query into a list, which is empty
        /// when the query returns no rows; the record set is disposed when the using block ends.
        /// </summary>
        List<string> GetAvalibleRouting(string itemcode, string revision)
        {
            using (var rs = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetAvalibleRouting(String.Empty,itemcode, revision))
            {
                List<string> routings = new List<string>();
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    routings.Add(rs.Fields.Item(0).Value);
                    rs.MoveNext();
                }
                return routings;
            }



        }
        /// <summary>
        /// Sets the quantity of one order and pushes the change down to its child orders, recursing
        /// until no result lists the current order as a parent.
        /// </summary>
        void UpdateQtyForModel(double newQty, IManufacturingOrder ParentMor, ScheduleResultModel model, SAPbouiCOM.DataTable datatable)
        {
            // Ratio of the new to the old quantity, taken before U_Quantity is overwritten; for
            // example 150 / 100 = 1.5. An old quantity of zero gives an infinite or NaN ratio.
            double coeff = (newQty / ParentMor.U_Quantity);
            // Y in config field U_MrpInSemiCr, in any letter case, sets the flag passed to
            // GetSubChildQty.
            var SumSemiFG = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_CONFIG", "U_MrpInSemiCr")
                .Equals("Y", StringComparison.InvariantCultureIgnoreCase);


            // The model keeps the first value from GetSubChildQty, while the grid below receives
            // newQty itself, so the two can differ.
            ParentMor.U_Quantity = ItemUtils.Technology.GetSubChildQty(String.Empty, ParentMor.U_ItemCode, newQty, SumSemiFG,false).First();
            
            // Formulas are recalculated before the children are visited, because the children's
            // quantities are read from the U_Result values on this order's lines.
            if (((IExtendedUDO)ParentMor).RecalcRequired())
            {
                ((IExtendedUDO)ParentMor).RecalcFormulasNew();
            }
            // Looks up this order's row in the data table by its position in Results, which again
            // needs the table and the list in the same order.
            var index = model.Results.Results.IndexOf(ParentMor);
            datatable.SetValue("Quantity", index, newQty);
            // The second flag, from config field U_SumSemiFG and read with the parent's token,
            // decides how a child's quantity is taken from the parent's lines.
            var SumSemiFG2 = QueryManager.ExecuteSimpleQuery<string>(ParentMor.Token, "@DORBEFEN_CONFIG", "U_SumSemiFG")
              .Equals("Y", StringComparison.InvariantCultureIgnoreCase);

            // Children are the results whose Parents list contains this exact order object; each
            // is cast to ManufacturingOrder to reach Parents.
            foreach (var item in model.Results.Results.Where(p => (p as global::CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).Parents.Any(r => r == ParentMor)))
            {
                if (SumSemiFG2)
                {
                    if (ParentMor.Items.Any(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision))
                    {
                        // The child's new quantity is the sum of U_Result over all parent lines
                        // with the same item and revision; for example, lines of 20 and 30 give
                        // 50.
                        UpdateQtyForModel(ParentMor.Items.Where(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision).Sum(p => p.U_Result), item, model, datatable);
                    }
                    else
                    {
                        // When no parent line matches the child's item and revision, the child's
                        // quantity is scaled by the ratio: 40 × 1.5 = 60.
                        UpdateQtyForModel(item.U_Quantity * coeff, item, model, datatable);
                    }
                }
                else
                {
                    if (ParentMor.Items.Any(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision))
                    {
                        // Without the summing flag, only the first matching line's U_Result is
                        // used; Any has already confirmed that such a line exists.
                        var i = ParentMor.Items.First(p => p.U_ItemCode == item.U_ItemCode && p.U_Revision == item.U_Revision);
                        if (i != null)
                        {
                            UpdateQtyForModel(i.U_Result, item, model, datatable);
                        }
                    }
                    else
                    {
                        // As in the summing branch, a child with no matching parent line is scaled
                        // by the parent's ratio.
                        UpdateQtyForModel(item.U_Quantity * coeff, item, model, datatable);
                    }
                }
            }
        }

    }

}
