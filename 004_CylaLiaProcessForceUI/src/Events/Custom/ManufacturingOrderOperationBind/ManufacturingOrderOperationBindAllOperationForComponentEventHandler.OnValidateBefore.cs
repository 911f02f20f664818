/*
 * Checks and applies edits to the Ratio or Quantity cell of the OprGrid grid before the client
 * accepts them, keeping the grid row and the matching line of the form's held data object in step.
 * The operation total comes from the TotalQty user data source. An edited ratio must stay between
 * zero and one, and an edited quantity between zero and that total, each within a small tolerance.
 * The other column is then derived from the edited one. On a rejected value the event is stopped
 * and nothing is stored. Otherwise the updated object is written back to the form data holder.
 */
#region USINGS

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using System;
using System.Globalization;
using System.Windows.Forms;

#endregion USINGS

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Events.Enumerators;
    using SAPbouiCOM;

    internal partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the cell value was actually changed, and only for the two editable
            // columns of OprGrid.
            if (itemEvent.ItemChanged)
            {
                if ((itemEvent.ColUID == "Ratio" || itemEvent.ColUID == "Quantity") && itemEvent.ItemUID == "OprGrid")
                {
                    Form Form = itemEvent.CurrentForm;
                    // The form stays frozen until the finally block, which also runs on the early
                    // returns and on exceptions.
                    Form.Freeze(true);
                    SAPbouiCOM.Items items;
                    items = Form.Items;
                    SAPbouiCOM.Item item;
                    SAPbouiCOM.Grid grid;

                    item = items.Item(itemEvent.ItemUID);
                    grid = item.Specific;

                    SAPbouiCOM.DataSources dataSources;
                    SAPbouiCOM.DataTables dataTables;
                    SAPbouiCOM.DataTable dataTable;
                    dataSources = Form.DataSources;
                    dataTables = dataSources.DataTables;
                    dataTable = dataTables.Item("Data");

                    SAPbouiCOM.UserDataSources userDataSources;
                    SAPbouiCOM.UserDataSource userDataSource;

                    userDataSources = dataSources.UserDataSources;
                    userDataSource = userDataSources.Item("TotalQty");

                    try
                    {
                        int row;
                        // The grid row number is translated into the DataTable row, because the
                        // two can differ.
                        row = grid.GetDataTableRowIndex(itemEvent.Row);
                        dynamic Routing;
                        dynamic RtgOprCode;
                        dynamic Direct;
                        dynamic IOOPRCode;

                        // These four values identify the line in the held data object that belongs
                        // to this grid row.
                        Routing = dataTable.GetValue("Routing", row).Trim();
                        RtgOprCode = dataTable.GetValue("RtgOprCode", row).ToString().Trim();
                        Direct = dataTable.GetValue("Direct", row).Trim();
                        IOOPRCode = dataTable.GetValue("IOOPRCode", row).ToString().Trim();

                        decimal newValue;
                        newValue = (decimal)dataTable.GetValue(itemEvent.ColUID, row);

                        dynamic line;
                        dynamic data = GetUDOFromFormDataHolder(Form);

                        // When no line matches, only the grid is changed and the form mode is left
                        // alone.
                        line = GetLineFromFormDataHolder(Form, data, Routing, RtgOprCode, Direct, IOOPRCode);
                        if (line != null)
                        {
                            // The form switches to update mode only if the new value differs from
                            // the one stored on the line, so retyping the same value doesn't mark
                            // the form as changed.
                            if (Form.Mode != BoFormMode.fm_UPDATE_MODE &&
                                ((itemEvent.ColUID == "Quantity" && (decimal)line.U_Quantity != newValue || (itemEvent.ColUID == "Ratio" && (decimal)line.U_Ratio != newValue))))
                            {
                                Form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }


                        // The total is parsed with the invariant culture, so the result doesn't
                        // depend on the user's decimal separator.
                        decimal operationQty = Convert.ToDecimal(userDataSource.ValueEx, CultureInfo.InvariantCulture);

                        // With a negative total, the range checks and the derived column are
                        // skipped, but the edited value is still stored on the line.
                        if (operationQty >= 0)
                        {
                            // This value acts as a tolerance in every bound below.
                            decimal min_quantity_value = ItemUtils.GetMinQuantityValue(string.Empty);

                            if (itemEvent.ColUID == "Ratio")
                            {
                                // With a tolerance of 0.001, a ratio of 1.0005 passes and 1.002 is
                                // rejected.
                                if (newValue > 1 + min_quantity_value)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioOverOne"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    // Stopping the event and returning skips every later step, so
                                    // neither the line nor the form data holder changes.
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                                if (newValue < (-min_quantity_value))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                            }
                            else if (itemEvent.ColUID == "Quantity")
                            {
                                // The upper bound scales with the total: for 30 and a tolerance of
                                // 0.001, the limit is 30.03.
                                if (newValue > (operationQty * (1 + min_quantity_value)))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityOverFullQuantity"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                                if (newValue < (-min_quantity_value))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                            }

                            int roundingValue = ItemUtils.GetQuantity_Precision("");
                            if (itemEvent.ColUID == "Quantity")
                            {
                                // An operation total of zero gives a ratio of zero. Flooring keeps
                                // the derived value from rounding up past the entered one: 7 of 30
                                // gives 0.2333 at four decimals, not 0.2334.
                                var calcRatio = operationQty > 0 ? ItemUtils.FloorValueToPrecision(newValue / operationQty, roundingValue) : 0;
                                if (line != null)
                                    line.U_Ratio = (double)calcRatio;
                                dataTable.SetValue("Ratio", row, (double)calcRatio);

                            }
                            else
                            {
                                // A ratio of 0.5 against a total of 30 gives a quantity of 15,
                                // floored to the quantity precision.
                                var calcQty = ItemUtils.FloorValueToPrecision(newValue * operationQty, roundingValue);
                                if (line != null)
                                    line.U_Quantity = (double)calcQty;
                                dataTable.SetValue("Quantity", row, (double)calcQty);
                            }
                        }

                        // The edited value reaches the line only once the range checks have passed.
                        if (line != null)
                        {
                            if (itemEvent.ColUID == "Quantity")
                                line.U_Quantity = (double)newValue;
                            else
                                line.U_Ratio = (double)newValue;
                        }

                        // Called after the edited row and its derived column are final, with the
                        // same row and total that were used above.
                        CalculateLastRowValues(Form, data, dataTable, row, operationQty);

                        // Written back last, so the held object receives the line changes and
                        // whatever the previous call made to it.
                        SetUdoToFormDataHolder(Form, data);

                        // Reached only when every step before it succeeded.
                        item.Click();
                    }
                    finally
                    {
                        // Unfreezing comes first so the form is usable again even if a release
                        // fails. The COM wrappers are released in roughly the reverse order of
                        // acquisition, and the form itself, which comes from the event, is not
                        // released here.
                        Form.Freeze(false);
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(grid);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
        }


    }
}
