/*
 * Runs the validation events of the adjustment form's "lines" matrix by passing the form's data
 * through an adjustment document object, so that the object's own calculations run and their
 * results are written back to the form. Before validation, a typed duration is parsed into the
 * line's working hours, or the event is cancelled if the text cannot be parsed. After validation,
 * a change in a watched column recalculates the line, after a Yes/No prompt for some columns, and
 * emptying a distribution-rule cell clears that row's codes. Each update freezes the form, loads
 * the document from the form, edits the current line, loads it back and unfreezes.
 */
#region - Using -

using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using static CylaLia.Core.Connection.ConnectionHolder;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [CylaLia.Core.UI.Attributes.EnableEvent(UDOID: "DORBEFEN_OperTRecAdj")]
    internal partial class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the user actually changed a "decol" cell of the "lines" matrix;
                // every other item and column passes through untouched.
                if (itemEvent.ItemUID == "lines" && itemEvent.ColUID == "decol" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    var matrix = form.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                    // The cell text is trimmed before parsing; if it cannot be converted,
                    // SetBubbleEvent(false) cancels the event so the unparsed value is not
                    // accepted.
                    if (CylaLia.ProcessForce.API.Tools.TimeBookingTools.ConvertStringToTimeSpan((matrix.GetCellSpecific("decol", itemEvent.Row) as SAPbouiCOM.EditText).Value.Trim(), out TimeSpan? value))
                    {
                        try
                        {
                            // Freezing stops the form from redrawing while LoadToForm rewrites it;
                            // the finally block unfreezes it even when loading fails.
                            form.Freeze(true);
                            dynamic otra = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
                            (otra as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                            // Matrix rows start at 1 and document lines at 0, so editing row 3
                            // selects line index 2.
                            otra.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // Only the working hours of the edited line change; all other values
                            // come unchanged from LoadFromForm.
                            otra.Lines.U_WorkingHours = value.Value;

                            (otra as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    else SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // colstovalidate lists the columns whose change triggers a recalculation; the
                // flags read below decide how it is done.
                if (colstovalidate.Contains(itemEvent.ColUID) && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    SAPbouiCOM.DataSource ds = form.DataSources;
                    SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                    // Both user data sources hold "Y" when their option is on; they are read only
                    // on the plain-recalculation path.
                    var rscudsel = uds.Item("rscUDS");
                    var blockRscudsel = uds.Item("blcRcUDS");

                    try
                    {
                        form.Freeze(true);
                        dynamic otra =
                            CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("",
                                CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingAdjustment);
                        (otra as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // Starts as true, so a column not in columnsThrowRecalculated recalculates
                        // without asking.
                        var throwrecal = true;
                        if (columnsThrowRecalculated.Contains(itemEvent.ColUID))
                        {
                            // The Yes button is the first button and also the default, so only a
                            // Yes answer (result 1) allows the recalculation.
                            throwrecal =
                                Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_RecalculateEffortAnrRepQty"),
                                    1,
                                    Core.Translations.Translation.GetTranslatedMessage("Yes"),
                                    Core.Translations.Translation.GetTranslatedMessage("No"),
                                    "") == 1;
                        }

                        if (throwrecal)
                        {
                            otra.Lines.SetCurrentLine(itemEvent.Row - 1);
                            //To pass updated value into UDO
                            if (itemEvent.ColUID == "U_NetQty")
                            {
                                // The quantity is first set to a different value and then set
                                // back, so the property is written twice and ends up equal to the
                                // value loaded from the form.
                                var tmpqty = otra.Lines.U_NetQty;
                                otra.Lines.U_NetQty = otra.Lines.U_NetQty + 1.0;
                                otra.Lines.U_NetQty = tmpqty;
                            }
                            else if (itemEvent.ColUID == "recqccol")
                            {
                                var tmpqty = otra.Lines.U_ReceiptedQty;
                                otra.Lines.U_ReceiptedQty = otra.Lines.U_ReceiptedQty + 1.0;
                                otra.Lines.U_ReceiptedQty = tmpqty;
                            }
                            else
                            {
                                // The comparison ignores case, so "y" also blocks the quantity
                                // recalculation; any other value, including empty, leaves it
                                // unblocked.
                                otra.Lines.IsBlockRecalculateQty =
                                    blockRscudsel.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                                // With the flag on, the duration is worked out from the resource
                                // calendar; otherwise the plain duration calculation is used.
                                if (rscudsel.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                                    otra.Lines.CalculateDurationBaseOnResourceCalendar();
                                else
                                    otra.Lines.CalculateDuration();
                            }
                        }

                        (otra as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);


                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // The COM wrappers taken from the form are released in the finally block,
                        // so they are freed even when recalculation throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { rscudsel, blockRscudsel, uds, ds });

                        form.Freeze(false);
                    }
                }

                // This check is separate from the one above, so a single event can both
                // recalculate and clear codes if OcrCodeDS is also a watched column.
                if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("lines") && itemEvent.ColUID.Equals("OcrCodeDS"))
                {
                    var matrix = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;

                    var oCode = matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as SAPbouiCOM.EditText;

                    if (string.IsNullOrEmpty(oCode.Value)) //We clicked on empty value
                    {
                        // The form is fetched again by its UID and passed with the matrix name and
                        // row so the helper can clear that row.
                        var form = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingAdjustment,
                                                                "lines", itemEvent.Row, form);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears every existing choice by always removing index 0 until the list is empty, then
        /// fills the combo again for the given direction.
        /// </summary>
        private void ReloadCopyToButton(SAPbouiCOM.ButtonCombo btn, string type)
        {
            while (btn.ValidValues.Count > 0) btn.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            // Only the exact string "from" gives the copy-from setup; any other value, including
            // null, gives the copy-to caption and choices.
            if (type == "from")
            {
                btn.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcoyFrom");

                // The keys "OTR" and "ATR" are the values the combo reports when one of the two
                // copy-from sources is chosen.
                btn.ValidValues.Add(
                    "OTR",
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcopyFromOTR"));
                btn.ValidValues.Add(
                    "ATR",
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcopyFromOATR"));
            }
            else
            {
                btn.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyTo");

                // The copy-to setup offers a single choice, keyed "TOADT".
                btn.ValidValues.Add(
                    "TOADT",
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));
            }
        }
    }
}
