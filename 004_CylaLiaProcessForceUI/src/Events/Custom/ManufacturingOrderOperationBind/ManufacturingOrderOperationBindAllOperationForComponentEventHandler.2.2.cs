/*
 * Keeps the Ratio and Quantity columns of the operation grid consistent before an edit is
 * accepted. When a cell in either column changes, the handler reads the edited row from the "Data"
 * table and finds the matching line in the object held by the form. It then checks the new value
 * against a range. An accepted quantity yields a ratio against the form's total quantity, and an
 * accepted ratio yields a quantity; both the grid table and the held line receive the new figures.
 * The held object is written back to the form as the last step, so a rejected edit returns before
 * that write.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// The base class supplies the form data holder helpers and SetBubbleEvent used below.
    /// </summary>
    [EnableEvent("DORBEFEN_MOOBREP")]
    internal class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Setting bubbling to false in this handler refuses the typed value and stops the edit
        /// from going through.
        /// </summary>
        public override void OnValidateBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // Only changed cells in the two linked columns of OprGrid are handled; any other
            // validation passes through untouched.
            if (itemEvent.ItemChanged)
                if (itemEvent.ColUID == "Ratio" || itemEvent.ColUID == "Quantity")
                    if (itemEvent.ItemUID == "OprGrid")
                    {
                        Grid grd = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                        SAPbouiCOM.DataTable tbl = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                        // The visible grid row can differ from the data table row, for example
                        // after sorting, so every read and write below uses this converted index.
                        int rowInDBT = grd.GetDataTableRowIndex(itemEvent.Row);
                        var routingName = tbl.GetValue("Routing", rowInDBT).Trim();
                        var operationName = tbl.GetValue("RtgOprCode", rowInDBT).ToString().Trim();
                        var directFlag = tbl.GetValue("Direct", rowInDBT).Trim();
                        var ioopr = tbl.GetValue("IOOPRCode", rowInDBT).ToString().Trim();
                        double chosenLineNewValue = tbl.GetValue(itemEvent.ColUID, rowInDBT);

                        dynamic udo = GetUDOFromFormDataHolder(itemEvent.CurrentForm);
                        // The line is matched on routing, operation code, direct flag and
                        // IOOPRCode together. If nothing matches, the table is still validated and
                        // recalculated, but no line is updated.
                        var currentLine = GetLineFromFormDataHolder(itemEvent.CurrentForm,
                                                                            udo,
                                                                            routingName,
                                                                            operationName,
                                                                            directFlag,
                                                                            ioopr);

                        if (currentLine != null)
                        {
                            // The form switches to update mode only when the edited value differs
                            // from what the line holds, so retyping the same number leaves the
                            // mode unchanged. This step comes before the range checks, so a
                            // rejected edit still leaves the form in update mode.
                            if (itemEvent.CurrentForm.Mode != BoFormMode.fm_UPDATE_MODE
                                && ((itemEvent.ColUID == "Quantity" && currentLine.U_Quantity != chosenLineNewValue)
                                    || (itemEvent.ColUID == "Ratio" && currentLine.U_Ratio != chosenLineNewValue)))
                                itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        double TotalQty = -1;
                        // The total is parsed with the invariant culture, so it must use a dot as
                        // its decimal separator. A negative total skips both the range checks and
                        // the recalculation.
                        TotalQty = Convert.ToDouble(itemEvent.CurrentForm.DataSources.UserDataSources.Item("TotalQty").ValueEx, CultureInfo.InvariantCulture);
                        if (TotalQty >= 0)
                        {
                            if (itemEvent.ColUID == "Ratio")
                            {
                                // The 0.01 margin absorbs rounding: a ratio of 1.005 or -0.005 is
                                // accepted, while 1.02 is refused with a status bar error and the
                                // edit is cancelled.
                                if (chosenLineNewValue > 1.01)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioOverOne"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                                if (chosenLineNewValue < -0.01)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_RatioBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                            }
                            else if (itemEvent.ColUID == "Quantity")
                            {
                                // The margin scales with the total: with a total of 200, the
                                // largest accepted quantity is 202.
                                if (chosenLineNewValue > (TotalQty * 1.01))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityOverFullQuantity"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                                if (chosenLineNewValue < -0.01)
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_QuantityBelowZero"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                    this.SetBubbleEvent(false);
                                    return;
                                }
                            }
                            if (itemEvent.ColUID == "Quantity")
                            {
                                // The ratio is the quantity's share of the total, e.g. 50 of 200
                                // gives 0.25. A total of zero gives a ratio of zero.
                                var calculatedRatio = TotalQty > 0 ? chosenLineNewValue / TotalQty : 0;
                                if (currentLine != null)
                                    currentLine.U_Ratio = calculatedRatio;
                                tbl.SetValue("Ratio", rowInDBT, calculatedRatio);
                            }
                            else
                            {
                                // A ratio of 0.5 against a total of 200 gives a quantity of 100,
                                // which is written to both the line and the grid table.
                                var calculateQty = chosenLineNewValue * TotalQty;
                                if (currentLine != null)
                                    currentLine.U_Quantity = calculateQty;
                                tbl.SetValue("Quantity", rowInDBT, calculateQty);
                            }
                        }

                        // The edited value reaches the line only once the range checks have passed.
                        if (currentLine != null)
                        {
                            if (itemEvent.ColUID == "Quantity")
                            {
                                currentLine.U_Quantity = chosenLineNewValue;
                            }
                            else
                            {
                                currentLine.U_Ratio = chosenLineNewValue;
                            }
                        }

                        // Writes the held object back to the form so the next validation reads the
                        // updated line. Rejected edits return before reaching this step.
                        SetUdoToFormDataHolder(itemEvent.CurrentForm, udo);
                    }
        }
    }
}
