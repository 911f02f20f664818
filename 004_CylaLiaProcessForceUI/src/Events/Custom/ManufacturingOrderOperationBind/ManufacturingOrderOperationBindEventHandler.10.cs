/*
 * Checks edits to the ratio or quantity cells of two operation-binding grids before the grid
 * accepts them. Each edit is copied into the manufacturing order object cached for the form, and
 * the paired cell is recalculated from the component's full quantity. Values outside the allowed
 * range are rejected and the cached line is restored. The order is then stored back, and if the
 * component's bound lines no longer add up to its full amount, the user is offered the list of all
 * operations bound to that component.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the cell change is committed, so calling SetBubbleEvent(false) here cancels
        /// the edit.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.ItemChanged) return;
            if (itemEvent.ColUID != "U_Ratio" && itemEvent.ColUID != "U_Quantity") return;
            if (itemEvent.ItemUID != "OBSelInGrd" && itemEvent.ItemUID != "OBSelOutGr") return;

            decimal FullQuantity = 0;
            var grid = ((SAPbouiCOM.Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific);
            var dataTable = grid.DataTable;
            // Maps the visible grid row to its data table row so that all reads and writes use the
            // underlying table position.
            var row = grid.GetDataTableRowIndex(itemEvent.Row);

            // These four trimmed key values pick out the matching RoutingOperationInputOutput line
            // in the cached order.
            var rtgCode = ((dynamic)dataTable.GetValue("U_RtgCode", row)).Trim();
            var rtgOprCode = ((dynamic)dataTable.GetValue("U_RtgOprCode", row)).ToString().Trim();
            var direction = ((dynamic)dataTable.GetValue("U_Direction", row)).Trim();
            var iOOPRcode = ((dynamic)dataTable.GetValue("U_IOOprCode", row)).ToString().Trim();

            decimal value = (decimal)dataTable.GetValue(itemEvent.ColUID, row);
            // The order is changed in place and saved back under the same "udo" key further down.
            IManufacturingOrder manufacturingOrder = FormDataHolder.GetResource(FormUID, "udo");

            var routingOperationInputOutput = manufacturingOrder.RoutingOperationInputOutput.FirstOrDefault(p =>
                      (p.U_RtgCode == rtgCode) &&
                      p.U_RtgOprCode.ToString().Equals(rtgOprCode) &&
                      (p.U_Direction == GetItemDirectionFormString(direction)) &&
                      p.U_IOOprCode.ToString().Equals(iOOPRcode));

            // Saved so that a rejected edit can put the cached line back exactly as it was.
            double previousQuantity = 0, previousRatio = 0;
            if (routingOperationInputOutput != null)
            {
                previousQuantity = routingOperationInputOutput.U_Quantity;
                previousRatio = routingOperationInputOutput.U_Ratio;
                // The new value goes into the cached line before validation and is undone later if
                // it is rejected.
                if (itemEvent.ColUID == "U_Quantity")
                    routingOperationInputOutput.U_Quantity = (double)value;
                else
                    routingOperationInputOutput.U_Ratio = (double)value;
            }

            var itemType = ((dynamic)dataTable.GetValue("U_ItemType", row)).ToString().Trim();
            var baseLineText = ((dynamic)dataTable.GetValue("U_BaseLine", row)).ToString().Trim();
            // If parsing or conversion fails, baseLine stays -1 and the type stays 1, and the
            // recalculation is skipped. The grouping check further down still runs with these
            // defaults.
            int baseLine = -1;
            var manufacturingComponentType = (ManufacturingComponentType)1;

            if (int.TryParse(baseLineText, out baseLine) && ManufacturingComponentTypeConverter.Convert(itemType, out manufacturingComponentType))
            {
                FullQuantity = (decimal)manufacturingOrder.GetFullQuantityOfMOComponent(itemType, baseLine);
                // A zero full quantity skips both validation and recalculation, which also keeps
                // the division below from dividing by zero.
                if (FullQuantity != decimal.Zero)
                {
                    // Tolerance used for every bound. For example, with 0.001 a ratio of 1.0005
                    // passes, while 1.002 or -0.002 is rejected.
                    var minQuantityValue = ItemUtils.GetMinQuantityValue("");
                    bool rejected = false;
                    if (itemEvent.ColUID == "U_Ratio")
                    {
                        if (value > (decimal.One + minQuantityValue))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioOverOne"),
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Cancels the cell change so the grid keeps its previous value. The
                            // recalculation below is then skipped.
                            base.SetBubbleEvent(false);
                            rejected = true;
                        }
                        else if (value < (-minQuantityValue))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioBelowZero"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                            rejected = true;
                        }
                    }
                    else if (itemEvent.ColUID == "U_Quantity")
                    {
                        // The upper limit scales with the full quantity. A full quantity of 50
                        // with a tolerance of 0.01 allows up to 50.5.
                        if (value > (FullQuantity * (decimal.One + minQuantityValue)))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityOverFullQuantity"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                            rejected = true;
                        }
                        else if (value < (-minQuantityValue))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityBelowZero"),
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            base.SetBubbleEvent(false);
                            rejected = true;
                        }
                    }
                    // Both fields are restored because the grid keeps its old value after
                    // cancellation, and the cache must match it.
                    if (rejected)
                    {
                        if (routingOperationInputOutput != null)
                        {
                            routingOperationInputOutput.U_Quantity = previousQuantity;
                            routingOperationInputOutput.U_Ratio = previousRatio;
                        }
                        return;
                    }
                    if (itemEvent.ColUID == "U_Quantity")
                    {
                        // For a full quantity of 200 and an entered quantity of 50, the ratio
                        // becomes 0.25, both in the cache and in the grid.
                        var ratio = value / FullQuantity;
                        if (routingOperationInputOutput != null)
                            routingOperationInputOutput.U_Ratio = (double)ratio;
                        dataTable.SetValue("U_Ratio", row, (double)ratio);
                    }
                    else
                    {
                        // The reverse case: a ratio of 0.25 times a full quantity of 200 gives 50.
                        var qqq = value * FullQuantity;
                        if (routingOperationInputOutput != null)
                            routingOperationInputOutput.U_Quantity = (double)qqq;
                        dataTable.SetValue("U_Quantity", row, qqq);
                    }
                }
            }

            // Saved on every path that reaches here, even when no matching line was found or
            // nothing was recalculated.
            FormDataHolder.SetResource(FormUID, "udo", manufacturingOrder);

            // Only runs when the same component and base line is split across more than one
            // operation.
            if (manufacturingOrder.RoutingOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine).ToList().Count > 1)
            {
                var FullRatio = ItemUtils.GetMinQuantityValue("");
                var FullRatioLow = decimal.One - FullRatio;
                var FullRatioHig = decimal.One + FullRatio;

                var sumOfRatio = (decimal)manufacturingOrder.RoutingOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine).Sum(q => q.U_Ratio);
                var sumOfQuantity = (decimal)manufacturingOrder.RoutingOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine).Sum(q => q.U_Quantity);
                // The ratios must add up to 1 ± tolerance, and the quantities to FullQuantity
                // scaled by the same bounds. For example, with a full quantity of 100 and a
                // tolerance of 0.01, quantity sums of 90 or 102 trigger the prompt. If
                // FullQuantity stayed 0, the quantity bounds are both 0.
                if (sumOfRatio < FullRatioLow || sumOfRatio > FullRatioHig || sumOfQuantity < (FullQuantity * FullRatioLow) || sumOfQuantity > (FullQuantity * FullRatioHig))
                {
                    // The prompt only appears when a matching line exists, because that line's
                    // IOOprCode is passed on. A return value of 1 means the first button, Yes, was
                    // pressed.
                    if (routingOperationInputOutput != null && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_DoYouWantOpenAllBindedOperationForThisItem"),
                        2,
                        Translation.GetTranslatedMessage("DORBEFEN_ButtonYesCaption"),
                        Translation.GetTranslatedMessage("DORBEFEN_ButtonNoCaption")) == 1)
                    {
                        // Passes the form, grid item, row, cached order and component key, along
                        // with the full quantity computed above.
                        OpenAllOperationsForComponentReport(itemEvent.CurrentForm.UniqueID, FullQuantity, itemEvent.ItemUID, row, manufacturingOrder, routingOperationInputOutput.U_IOOprCode, baseLine, manufacturingComponentType, rtgCode);
                    }
                }
            }
        }
    }
}
