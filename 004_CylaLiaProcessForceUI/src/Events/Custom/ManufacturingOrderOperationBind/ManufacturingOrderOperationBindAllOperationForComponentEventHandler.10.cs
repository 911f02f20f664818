/*
 * Checks edits to the Ratio and Quantity columns of the OprGrid grid before they are accepted, and
 * keeps the two columns consistent with each other through a total quantity. It reads the key
 * columns of the edited row from the "Data" table and looks up the matching line in the UDO held
 * by the form's data holder. It copies the new value onto that line and switches the form to
 * update mode if the value changed. When the TotalQty user data source is not negative,
 * out-of-range values are rejected with a status bar error and a cancelled event; otherwise the
 * other column is recomputed and the UDO is stored back on the form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interfaces;
using CylaLia.ProcessForce.UI.Events.Custom.Attributes;
using CylaLia.ProcessForce.UI.OperationsSchedule;
using CylaLia.ProcessForce.UI.OperationsSchedule.DataHolder;
using CylaLia.ProcessForce.UI.Events.Base;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using System.Windows.Forms;
using CylaLia.Core.Translations;
using Datatable = SAPbouiCOM.DataTable;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using Grid = SAPbouiCOM.Grid;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOOBREP")]
    class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed cells in the Ratio or Quantity column of OprGrid are handled; any
                // other validate event passes through untouched.
                if (itemEvent.ItemChanged)
                    if (itemEvent.ColUID == "Ratio"
                        || itemEvent.ColUID == "Quantity")
                        if (itemEvent.ItemUID == "OprGrid")
                        {
                            var grd = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                            var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                            // The grid row number is mapped to its data table row, so the reads
                            // and writes below hit the row the user actually edited.
                            var row = grd.GetDataTableRowIndex(itemEvent.Row);

                            var z_routing = (dt.GetValue("Routing", row)).Trim();
                            var z_rtgOprCode = (dt.GetValue("RtgOprCode", row).ToString()).Trim();
                            var z_direct = (dt.GetValue("Direct", row)).Trim();
                            var z_ioOprCode = (dt.GetValue("IOOPRCode", row).ToString()).Trim();
                            double value = (double)dt.GetValue(itemEvent.ColUID, row);
                            var udo = GetUDOFromFormDataHolder(itemEvent.CurrentForm);

                            // Routing, routing operation code, direction and IO operation code
                            // together pick the UDO line; when nothing matches, line is null and
                            // only the data table is updated below.
                            var line = GetLineFromFormDataHolder(itemEvent.CurrentForm, udo, z_routing, z_rtgOprCode, z_direct, z_ioOprCode);

                            if (line != null)
                            {
                                // The mode is switched only when the form is not already in update
                                // mode and the stored line value differs from the new one.
                                if (itemEvent.CurrentForm.Mode != BoFormMode.fm_UPDATE_MODE)
                                {
                                    bool change = false;
                                    if (itemEvent.ColUID == "Quantity")
                                        change = change || (line.U_Quantity != value);
                                    // Each column is compared with its own field, so an edit to
                                    // Quantity never compares against U_Ratio.
                                    change = change || ((itemEvent.ColUID == "Ratio") && (line.U_Ratio != value));

                                    if (change)
                                    {
                                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                }

                                if (itemEvent.ColUID == "Quantity")
                                    line.U_Quantity = value;
                                else
                                    line.U_Ratio = value;
                            }

                            double fulQty = -1;
                            // TotalQty is parsed with invariant culture, so its ValueEx must use a
                            // dot as the decimal separator; the -1 start value is always
                            // overwritten.
                            fulQty = Convert.ToDouble(itemEvent.CurrentForm.DataSources.UserDataSources.Item("TotalQty").ValueEx, System.Globalization.CultureInfo.InvariantCulture);

                            // A negative total skips both the range checks and the recomputation
                            // of the other column.
                            if (fulQty >= 0)
                            {

                                var min_step = ItemUtils.GetMinQuantityValue();

                                if (itemEvent.ColUID == "Ratio")
                                {
                                    // Ratio must lie within [0, 1], widened by min_step on both
                                    // sides; with a min_step of 0.001, 1.0005 passes and 1.002 is
                                    // rejected.
                                    if (value > 1.0 + min_step)
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioOverOne"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        // Cancelling the bubble event keeps the cell from being
                                        // accepted; the UDO is not saved back because of the early
                                        // return.
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                    else if (value < -min_step)
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                        return;
                                    }

                                }
                                else
                                {
                                    // The upper tolerance scales with the total: for a total of 50
                                    // and a min_step of 0.001, quantities up to 50.05 pass.
                                    if (value > fulQty * (1.0 + min_step))
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityOverFullQuantity"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                    else if (value < -min_step)
                                    {
                                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                        SetBubbleEvent(false);
                                        return;
                                    }
                                }

                                if (itemEvent.ColUID == "Quantity")
                                {
                                    // The ratio is derived from the quantity, for example 50 of a
                                    // total of 200 gives 0.25, and is written to both the line and
                                    // the grid's data table.
                                    double z_ratio = value / fulQty;
                                    if (line != null)
                                        line.U_Ratio = z_ratio;
                                    dt.SetValue("Ratio", row, z_ratio);
                                }
                                else
                                {
                                    // The reverse derivation, for example a ratio of 0.25 on a
                                    // total of 200, gives a quantity of 50.
                                    double z_qty = value * fulQty;
                                    if (line != null)
                                        line.U_Quantity = z_qty;
                                    dt.SetValue("Quantity", row, z_qty);
                                }
                            }



                            // The UDO is stored back on the form only when validation passed or
                            // was skipped.
                            this.SetUdoToFormDataHolder(itemEvent.CurrentForm, udo);
                        }

            }
            catch (Exception)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }
    }
}
