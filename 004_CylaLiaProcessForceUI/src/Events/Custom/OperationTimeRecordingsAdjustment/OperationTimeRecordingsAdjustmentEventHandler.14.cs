/*
 * Handles the UI events of the operation time recordings adjustment form, whose form type is
 * "DORBEFEN_OperTRecAdj". Most handlers follow one round trip: build a fresh adjustment document
 * through UdoFactoryClass, call LoadFromForm to pull the form's data into it, change or
 * recalculate a line, then call LoadToForm to write everything back, with the form frozen in
 * between. Pressing add in add mode saves the document and resets the form to a blank one with the
 * default series. The copy-from and copy-to button combos fill the form from an operation time
 * recording or an earlier adjustment, or open a new adjustment form built from this one. Matrix
 * link arrows open related master data and documents, and the distribution rule column hands off
 * to SelectDistributionRuleEventHandler.
 */
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRule;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.Tools;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    partial class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Creates the two helpers used by OnFormResizeAfter; that handler uses both without null
        /// checks, so they must exist before any resize event arrives.
        /// </summary>
        public OperationTimeRecordingsAdjustmentEventHandler()
        {
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {  
            // The layout file path is built from the process's current directory at construction
            // time, so the resize info depends on the working directory when this handler is
            // created.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OperationTimeRecordingsAdjustment\\DORBEFEN_OperationTimeRecordingsAdjustmentForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the restore helper flags that resize events should be ignored, the handler
            // returns at once and neither the helper nor the layout resizer runs.
            if (formRestoreAdjHelper.DisableEventAfterResize) { return; }
            var frm = application.Forms.Item(itemEvent.FormUID);
            // The restore helper sees every resize that gets past the flag check, but the saved
            // layout is re-applied only to visible forms.
            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            if (frm.Visible)
            {
                formresizer.Resize(ref frm);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose FormTypeEx equals the same type named in the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OperTRecAdj");
        }

        /// <summary>
        /// In add mode, pressing item "1" is taken over: the form's data is saved through the
        /// document API instead of the form's own add. Bubbling is cancelled on both success and
        /// failure, so the standard add processing never runs after this handler.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "1" & form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
            {
                // Records whether a transaction was already open before the add, so the catch
                // block rolls back only a transaction that this add left open.
                bool InTransaction = ConnectionHolder.InTransaction();
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    IOperationTimeRecordingAdjustment newAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
                    newAdjustment.LoadFromForm(frm);
                    // Add returning 0 means success. Any other result is turned into an exception
                    // carrying ErrorDescription, so a single catch path reports and cleans up
                    // every failure.
                    if (newAdjustment.Add() == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                        // A new empty document is created to reset the form for the next entry
                        // after a successful add.
                        newAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
                        int DefSeries = OperationTimeRecordingsAdjustmentForm.GetDefaultSeries();
                        // The default series is written into the header data source before
                        // LoadFromForm. The blank document then reads that series back from the
                        // form, and LoadToForm redisplays the form with it. Swapping these steps
                        // would lose the series.
                        frm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").SetValue("Series", 0, DefSeries.ToString());
                        (newAdjustment as API.Core.UDOBean).LoadFromForm(frm);
                        (newAdjustment as API.Core.UDOBean).LoadToForm(frm);
                        // The document has already been added through the API, so the native add
                        // is cancelled to avoid adding it a second time.
                        SetBubbleEvent(false);
                    }
                    else
                        throw new Exception(newAdjustment.ErrorDescription);
                    // Returning inside the try still runs the finally block, so the form is
                    // unfrozen on this path as well.
                    return;
                    
                }
                catch (Exception ex)
                {
                    // Rolls back only when no transaction was open before the add and one is still
                    // open now. A caller's own transaction is left alone.
                    if (!InTransaction & ConnectionHolder.InTransaction())
                        ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                    SetBubbleEvent(false);
                    // On failure the message goes to the status bar and the form keeps the user's
                    // entered data in add mode.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Unfreezing sits in finally so it happens on success, on failure, and on the
                    // early return.
                    frm.Freeze(false);
                }
            }
        }

        // lets do some group validations on cols
        static string[] colstovalidate = { "edcol", "etcol", "sdcol", "nrRes", "stcol", "U_NetQty", "recqccol" };
        /// <summary>
        /// Columns in this subset of colstovalidate ask the user before recalculating. The other
        /// validated columns recalculate without a prompt.
        /// </summary>
        static string[] columnsThrowRecalculated = { "sdcol", "stcol", "edcol", "etcol" };
        /// <summary>
        /// Handles only an edit of column "decol" in matrix "lines". The cell text is parsed as a
        /// time span. On success it becomes the row's U_WorkingHours and the document is written
        /// back. On failure bubbling is cancelled, so the validation does not pass.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "lines" && itemEvent.ColUID == "decol" && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                TimeSpan? TimeFromStr;
                // The text is read straight from the cell's EditText and trimmed, then passed to
                // the converter, which reports success and fills TimeFromStr.
                if (API.Tools.TimeBookingTools.ConvertStringToTimeSpan((((frm.Items.Item(itemEvent.ItemUID)).Specific as SAPbouiCOM.Matrix).GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as SAPbouiCOM.EditText).Value.Trim(), out TimeFromStr))
                {
                    try
                    {
                        frm.Freeze(true);
                        IOperationTimeRecordingAdjustment newAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
                        newAdjustment.LoadFromForm(frm);
                        // Matrix rows are 1-based and document lines are 0-based, so matrix row 3
                        // selects line index 2.
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_WorkingHours = TimeFromStr.Value;
                        // LoadToForm writes the whole document back, so the new hours and anything
                        // the line object changed along with them appear in the matrix.
                        newAdjustment.LoadToForm(frm);
                    }
                    finally
                    {

                        frm.Freeze(false);
                    }
                }
                else
                {
                    // Unparseable text cancels the event and writes nothing to the document or the
                    // form.
                    SetBubbleEvent(false);
                }
            }
        }
        /// <summary>
        /// Has two independent parts. The first runs for any column listed in colstovalidate and
        /// checks only the column UID, not the item UID. The second clears a row's distribution
        /// codes when its "OcrCodeDS" cell in "lines" is emptied.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (colstovalidate.Contains(itemEvent.ColUID) && itemEvent.ItemChanged)
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                try
                {
                    frm.Freeze(true);
                    try
                    {
                        IOperationTimeRecordingAdjustment newAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
                        newAdjustment.LoadFromForm(frm);

                        bool shouldRecalculate = true;
                        // Button 1 is "Yes", so only that answer recalculates. Answering "No"
                        // still reloads the form from the document, just without a recalculation.
                        if (columnsThrowRecalculated.Contains(itemEvent.ColUID))
                        { shouldRecalculate = ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_RecalculateEffortAnrRepQty"), 1, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 1; }
                        if (shouldRecalculate)
                        {
                            newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // Quantity columns use a set-and-restore trick; every other validated
                            // column recalculates the line's duration through CalculateDuration.
                            if (itemEvent.ColUID == "U_NetQty")
                            {
                                // Setting the quantity to a different value and then back makes
                                // the line setter see a change twice while the final value stays
                                // as entered. For example, a NetQty of 5 is set to 6, then to 5,
                                // so any work the setter does on change runs even though the
                                // user's value is kept.
                                double val = newAdjustment.Lines.U_NetQty;
                                newAdjustment.Lines.U_NetQty = val + 1;
                                newAdjustment.Lines.U_NetQty = val;
                            }
                            else if (itemEvent.ColUID == "recqccol")
                            {
                                // Applies the same set-and-restore step to the receipted quantity,
                                // so its setter's work runs and the entered value is kept.
                                double val = newAdjustment.Lines.U_ReceiptedQty;
                                newAdjustment.Lines.U_ReceiptedQty = val + 1;
                                newAdjustment.Lines.U_ReceiptedQty = val;
                            }
                            else
                                newAdjustment.Lines.CalculateDuration();
                        }

                        newAdjustment.LoadToForm(frm);
                        // Returning here skips the "OcrCodeDS" block. That column is not in
                        // colstovalidate, so it never reaches this path anyway.
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar and then swallowed. The form is not
                        // reloaded, so it keeps whatever the user typed.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        return;
                    }
                }
                finally
                {
                    // The outer finally unfreezes the form even after the returns inside the inner
                    // try and catch.
                    frm.Freeze(false);
                }
            }

            if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("lines") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                SAPbouiCOM.Matrix mtx = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                // Only an empty cell triggers the cleanup. A non-empty value is left for the
                // distribution rule handlers to process.
                if (string.IsNullOrEmpty((mtx.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as SAPbouiCOM.EditText).Value))
                {
                    SAPbouiCOM.Form frmAdjust = application.Forms.Item(itemEvent.FormUID);
                    SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment, "lines", itemEvent.Row, frmAdjust);
                }
            }
        }

        /// <summary>
        /// Empties the combo by removing index 0 until no values remain. It then sets the caption
        /// and choices: "from" adds the OTR and ATR entries, and any other type adds only the TOADT
        /// entry.
        /// </summary>
        private void ReloadCopyToButton(SAPbouiCOM.ButtonCombo btn, string type)
        {
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            if (type == "from")
            {
                btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcoyFrom");
                btn.ValidValues.Add("OTR", Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcopyFromOTR"));
                btn.ValidValues.Add("ATR", Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigAdtcopyFromOATR"));
            }
            else
            {
                btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyTo");
                btn.ValidValues.Add("TOADT", Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));
            }
        }


        /// <summary>
        /// Handles three cases: a selection in the copy-from combo, a selection in the copy-to
        /// combo, and a change of the operation status column in the lines matrix.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "CpyFrom")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo btn = (frm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ButtonCombo);
                // The chosen value is read before ReloadCopyToButton clears and rebuilds the
                // combo's values.
                string Type = btn.Selected.Value.Trim();
                // The hidden "HidCFLBtn" edit field carries the choose-from-list. Pointing it at
                // "DORBEFEN_OTR" and clicking its picker opens the list, and the pick is handled
                // in OnChooseFromListAfter.
                SAPbouiCOM.EditText CFLEditItem = (frm.Items.Item("HidCFLBtn").Specific as SAPbouiCOM.EditText);
                ReloadCopyToButton(btn, "from");
                if (Type == "OTR")
                {
                    CFLEditItem.ChooseFromListUID = "DORBEFEN_OTR";
                    CFLEditItem.ChooseFromListAlias = "DocNum";
                    // The picker is clicked only when the menu item with this UID is checked.
                    // Otherwise a warning asks the user to turn on picker display and bubbling is
                    // cancelled.
                    if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                    {
                        CFLEditItem.ClickPicker();
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        SetBubbleEvent(false);
                    }
                }
                else if (Type == "ATR")
                {

                    //Select Adj to Adj
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TimeCorrectionsList");
                    // Lists every adjustment header. The chosen row comes back through
                    // OnDataSelectionAfter with the type "DORBEFEN_ATR" passed to OpenForm below.
                    DataSelectorForm.DataTable = "SELECT \"DocEntry\", \"DocNum\", \"U_DocDate\", \"U_Ref2\", \"U_PostingDate\" FROM \"@DORBEFEN_OATR\"";
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.InfoMessage = string.Empty;
                    DataSelectorForm.FormUid = FormUID;
                    // Sets the grid's visibility flags: the first flag hides the selection column,
                    // and the inline comments name the columns the rest refer to.
                    DataSelectorForm.GridVisibles = new bool[]
                    {
                false,//"Select",
                true,//"DocEntry",
                true,//"DocNum",
                true,//"DocDate",
                true//"U_Ref2",
                    };
                    DataSelectorForm.OpenForm("DORBEFEN_ATR",itemEvent,true);
                    SetBubbleEvent(false);
                }

            }
            else if (itemEvent.ItemChanged && itemEvent.ItemUID == "CpyTo")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                SAPbouiCOM.ButtonCombo btn = (frm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.ButtonCombo);
                string Type = btn.Selected.Value.Trim();
                ReloadCopyToButton(btn, "to");
                if (Type == "TOADT")
                {
                    // The current form is loaded into a document only so its lines and DocEntry
                    // can be checked before copying.
                    IOperationTimeRecordingAdjustment baseAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
                    baseAdjustment.LoadFromForm(frm);
                    // Copying is allowed only when no filled row has fewer than one resource. For
                    // example, a filled row with U_NrOfResources of 0 blocks the copy and shows an
                    // error.
                    if (baseAdjustment.Lines.Where(l => (l as OperationTimeRecordingAdjustmentLines).IsRowFilled() && l.U_NrOfResources < 1).Count() == 0)
                    {
                        // A DocEntry of 0 or less means the adjustment has not been saved; in that
                        // case nothing is copied and no message is shown.
                        if (baseAdjustment.DocEntry > 0)
                            CopyToAdtUDO(frm);
                    }
                    else
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
            else if (itemEvent.ItemChanged && itemEvent.ItemUID == "lines" && itemEvent.ColUID == "oprstat" && itemEvent.Row > 0)
            {

                // When a row's operation status changes, the same status is copied to every other
                // row of the same manufacturing order whose line number belongs to the same
                // operation, as returned by GetLineNumsForOperation.
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                SAPbouiCOM.DBDataSource lines = frm.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
                SAPbouiCOM.UserDataSource oprSataus = frm.DataSources.UserDataSources.Item("OprStatus");
                SAPbouiCOM.Matrix mtx = frm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;

                frm.Freeze(true);
                try
                {
                    lines.Offset = itemEvent.Row - 1;
                    // Setting the offset and calling GetLineData copies that matrix row into the
                    // data sources, including the OprStatus user data source, so the value read
                    // next is the newly chosen status.
                    mtx.GetLineData(itemEvent.Row);
                    string status = oprSataus.Value.Trim();
                    lines.Offset = 0;
                    // GetValue takes an explicit record index, so these reads do not depend on the
                    // offset that was just reset.
                    string docentry = lines.GetValue("U_MORDocEntry", itemEvent.Row - 1).Trim();
                    string doclinenum = lines.GetValue("U_MORLineNum", itemEvent.Row - 1).Trim();
                    List<string> linenums = GetLineNumsForOperation(docentry, doclinenum);

                    for (int i = 0; i < lines.Size; i++)
                    {
                        // Skips the edited row itself, because it already holds the new status.
                        if (i == itemEvent.Row - 1) continue;
                        string docentry2 = lines.GetValue("U_MORDocEntry", i).Trim();
                        string doclinenum2 = lines.GetValue("U_MORLineNum", i).Trim();

                        if (docentry2 == docentry && linenums.Contains(doclinenum2))
                        {
                            // Moving the offset to record i, setting OprStatus, and calling
                            // SetLineData(i + 1) writes the status into the matching 1-based
                            // matrix row. For example, record 4 updates matrix row 5.
                            lines.Offset = i;
                            oprSataus.Value = status;
                            mtx.SetLineData(i + 1);
                        }
                    }
                }
                finally
                {
                    // The offset is reset in finally so later code reading the data source without
                    // an index starts at the first record.
                    lines.Offset = 0;
                    frm.Freeze(false);
                }

            }
        }

        /// <summary>
        /// Returns the first field of every record from the technology query as strings. Both
        /// arguments go through Convert.ToInt32, so an empty or non-numeric value throws a
        /// FormatException.
        /// </summary>
        private List<string> GetLineNumsForOperation(string docentry, string doclinenum)
        {
            using (var rs = TechnologyQueries.GetLineNumsForOperation(string.Empty, Convert.ToInt32(docentry), Convert.ToInt32(doclinenum)))
            {
                List<string> linenums = new List<string>();
                // With no records the list comes back empty. The status change then reaches no
                // other rows, since an empty list contains nothing.
                if (rs.RecordCount == 0) return linenums;
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    linenums.Add(rs.Fields.Item(0).Value.ToString());
                    rs.MoveNext();
                }
                return linenums;
            }
        }

        /// <summary>
        /// Builds a new adjustment from the saved one identified by the header DocEntry. It gives
        /// it the default series and that series' document number, returned through the ref
        /// argument, and shows it in a newly loaded "DORBEFEN_87" form. Nothing is saved here.
        /// </summary>
        private void CopyToAdtUDO(SAPbouiCOM.Form frm)
        {
            string docEntry = frm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("DocEntry", 0).Trim();
            IOperationTimeRecordingAdjustment newAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
            newAdjustment.CreateAdjustmentFromOperationTimeRecordingsAdjustment(Convert.ToInt32(docEntry));
            int DocNum = 0;
            (newAdjustment as OperationTimeRecordingAdjustment).Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_OperTRecAdj", ref DocNum);
            (newAdjustment as OperationTimeRecordingAdjustment).DocNum = DocNum;
            var script = FormDispatcher.Dispatch("DORBEFEN_87");
            SAPbouiCOM.Form newFrm = script.LoadForm();
            newAdjustment.LoadToForm(newFrm);
        }

        /// <summary>
        /// For the "CFLOcrCodeI" list, when UseMultiDimensions returns 0, the standard list is
        /// replaced by the distribution rule selection and bubbling is cancelled. For any other
        /// result the standard list opens.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            string UID = cflEvent.ChooseFromListUID;
            if (UID == "CFLOcrCodeI")
            {
                if (DistributionRules.UseMultiDimensions() == 0)
                {
                    OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                    SetBubbleEvent(false, "");
                }
                else
                {
                    DistributionRules.UseMultiDimensions();
                }
            }
        }

        /// <summary>
        /// First tries to apply distribution codes already typed into the matrix row. Only when
        /// nothing was typed, or not every value could be set, does it open the "DORBEFEN_SDRF"
        /// selection form for the row.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frmAdjust = application.Forms.Item(ParentForm);

            #region Przelicz matrix
            var infoValues = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            bool allValuesSettedOnMatix = false;
            // Applying typed codes is attempted only for the "lines" matrix. For other items
            // allValuesSettedOnMatix stays false, so the selection form opens.
            if (!string.IsNullOrEmpty(infoValues) && itemEvent.ItemUID.Equals("lines"))
            {
                allValuesSettedOnMatix = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment, "lines", itemEvent.Row, frmAdjust, infoValues);
            }
            #endregion



            if (string.IsNullOrEmpty(infoValues) || !allValuesSettedOnMatix)
            {
                var script = FormDispatcher.Dispatch("DORBEFEN_SDRF");
                script.LoadForm();
                // Takes the newly loaded form as the active form, so this relies on LoadForm
                // leaving it active.
                SAPbouiCOM.Form frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    // The base form UID, row and object type are stored on the selection form so
                    // its own handlers can find the row to write back to.
                    frm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                    frm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();

                    List<string> ocrCodes = new List<string>();
                    IOperationTimeRecordingAdjustment oprRecAdjusted = (UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
                    oprRecAdjusted.LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    frm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.OperationTimeRecordingAdjustment.ToString();
                    // Row minus one selects the 0-based document line. Its five distribution
                    // codes, in dimension order, are then used to preselect rules.
                    oprRecAdjusted.Lines.SetCurrentLine(row - 1);
                    ocrCodes.Add(oprRecAdjusted.Lines.U_OcrCode);
                    ocrCodes.Add(oprRecAdjusted.Lines.U_OcrCode2);
                    ocrCodes.Add(oprRecAdjusted.Lines.U_OcrCode3);
                    ocrCodes.Add(oprRecAdjusted.Lines.U_OcrCode4);
                    ocrCodes.Add(oprRecAdjusted.Lines.U_OcrCode5);
                    SelectDistributionRuleEventHandler.LoadDistributionRules(frm, ocrCodes.ToArray());
                }
                finally
                {
                    frm.Freeze(false);
                    // Bubbling is cancelled in finally, so the standard list stays closed even if
                    // loading the rules fails.
                    SetBubbleEvent(false, "");
                }
            }
        }

        /// <summary>
        /// Returns early when nothing was selected. The form is loaded into a document before the
        /// switch, and LoadToForm runs after it for every list UID, including ones no case handles.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            if (cflEvent.SelectedObjects == null) return;
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            IOperationTimeRecordingAdjustment newAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
            newAdjustment.LoadFromForm(frm);
            try
            {
                frm.Freeze(true);
                switch (cflEvent.ChooseFromListUID)
                {
                    case "DORBEFEN_OTR":
                        // Converting DocEntry to int and back to text normalises the selected key
                        // before it is used for GetByKey.
                        string docentry = Convert.ToInt32(cflEvent.SelectedObjects.GetValue("DocEntry", 0)).ToString();
                        IOperationTimeRecording OTR = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecording) as IOperationTimeRecording);
                        OTR.GetByKey(docentry);
                        // The source recording must pass the same resource rule as the copy-to
                        // path: no filled line may have fewer than one resource, or an error is
                        // shown and nothing is copied.
                        if (OTR.Lines.Where(l => (l as OperationTimeRecordingLines).IsRowFilled() && l.U_NrOfResources < 1).Count() == 0)
                        {
                            newAdjustment.CreateAdjustmentFromOperationTimeRecordings(Convert.ToInt32(cflEvent.SelectedObjects.GetValue("DocEntry", 0)));
                            // Compares each line's order status with the translated finished
                            // status, ignoring case. If any line matches, a warning names their
                            // manufacturing orders.
                            if ((newAdjustment.Lines.Where(l => (l as OperationTimeRecordingAdjustmentLines).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase)).Count() > 0))
                            {
                                List<string> linenums = new List<string>();
                                foreach (var finishedLine in (newAdjustment.Lines.Where(l => (l as OperationTimeRecordingAdjustmentLines).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase))))
                                {
                                    // Each order number is added only once. The status bar is
                                    // rewritten on every loop pass with the growing list, so lines
                                    // from orders 100, 100 and 205 end with the message "100,
                                    // 205".
                                    if (!linenums.Any(d => d.Equals(finishedLine.U_MORDocNum, StringComparison.InvariantCultureIgnoreCase)))
                                    {
                                        linenums.Add(finishedLine.U_MORDocNum);
                                    }
                                    var msg = string.Join(", ", linenums.ToArray());
                                    ConnectionHolder.Application.StatusBar.SetText(string.Format(Translation.GetTranslatedMessage("DORBEFEN_ManOrdersInFinStatusWrng"), msg), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                }
                            }
                        }
                        else
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        break;
                    // Both account lists write the same line field, U_AcctCode, from the selected
                    // AcctCode.
                    case "CFL_Acc_Code":
                    case "CFL_Acc_Code2":
                        // Every per-line case selects line row minus one before setting its field,
                        // matching the 1-based matrix row of the event.
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_AcctCode = Convert.ToString(cflEvent.SelectedObjects.GetValue("AcctCode", 0)).Trim();
                        break;
                    case "CFL_Project":
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_Project = Convert.ToString(cflEvent.SelectedObjects.GetValue("PrjCode", 0)).Trim();
                        break;
                    case "CFL_Dim1":
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_OcrCode = Convert.ToString(cflEvent.SelectedObjects.GetValue("OcrCode", 0)).Trim();
                        break;
                    case "CFL_Dim2":
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_OcrCode2 = Convert.ToString(cflEvent.SelectedObjects.GetValue("OcrCode", 0)).Trim();
                        break;
                    case "CFL_Dim3":
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_OcrCode3 = Convert.ToString(cflEvent.SelectedObjects.GetValue("OcrCode", 0)).Trim();
                        break;
                    case "CFL_Dim4":
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_OcrCode4 = Convert.ToString(cflEvent.SelectedObjects.GetValue("OcrCode", 0)).Trim();
                        break;
                    case "CFL_Dim5":
                        newAdjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        newAdjustment.Lines.U_OcrCode5 = Convert.ToString(cflEvent.SelectedObjects.GetValue("OcrCode", 0)).Trim();
                        break;
                }
                newAdjustment.LoadToForm(frm);
            }
            finally { frm.Freeze(false); }
        }

        /// <summary>
        /// Acts only when at least one row was selected, and uses the DocEntry of the first entry.
        /// The two data selector objects are disposed in finally, but only on this path.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs != null && evargs.Values != null && evargs.Values.Count > 0)
            {
                try
                {
                    string type = evargs.Type;
                    switch (type)
                    {
                        case "DORBEFEN_ATR":
                            {
                                IOperationTimeRecordingAdjustment prevAdjusted = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);
                                // Loads the chosen earlier adjustment by key just to check its
                                // lines for the resource rule before anything is copied.
                                prevAdjusted.GetByKey(evargs.Values.First().Value["DocEntry"].ToString());
                                if (prevAdjusted.Lines.Where(l => (l as OperationTimeRecordingAdjustmentLines).IsRowFilled() && l.U_NrOfResources < 1).Count() == 0)
                                {
                                    // The unboxing cast needs the DocEntry value to be a boxed
                                    // int; any other stored type throws an InvalidCastException.
                                    FillFormBaseOnTimeCorrections(FormUID, (int)evargs.Values.First().Value["DocEntry"]);
                                }
                                else
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                            break;
                    }
                }
                finally
                {
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads the form's current data into a document, then fills it from the earlier
        /// adjustment. It warns about lines whose manufacturing orders are finished and writes the
        /// result back to the form.
        /// </summary>
        private void FillFormBaseOnTimeCorrections(string formUID, int baseDocEntry)
        {
            SAPbouiCOM.Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.Item(formUID);
                form.Freeze(true);

                var baseAdjustment = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment) as IOperationTimeRecordingAdjustment);

                baseAdjustment.LoadFromForm(form);

                baseAdjustment.CreateAdjustmentFromOperationTimeRecordingsAdjustment(baseDocEntry);
                // Matches the finished status the same way as the recording path: against the
                // translated text, ignoring case, with each order number listed once.
                if ((baseAdjustment.Lines.Any(l => (l as OperationTimeRecordingAdjustmentLines).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase))))
                {
                    List<string> linenums = new List<string>();
                    foreach (var finishedLine in (baseAdjustment.Lines.Where(l => (l as OperationTimeRecordingAdjustmentLines).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase))))
                    {
                        if (!linenums.Any(d => d.Equals(finishedLine.U_MORDocNum, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            linenums.Add(finishedLine.U_MORDocNum);
                        }
                        var msg = string.Join(", ", linenums.ToArray());
                        ConnectionHolder.Application.StatusBar.SetText(string.Format(Translation.GetTranslatedMessage("DORBEFEN_ManOrdersInFinStatusWrng"), msg), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    }
                }
                baseAdjustment.LoadToForm(form);
            }
            finally
            {
                // If the form lookup fails, form is still null and unfreezing is skipped so the
                // original error propagates.
                if (form != null)
                    form.Freeze(false);
            }

        }

        /// <summary>
        /// If "ChildFrmID" holds a form UID, that child form is brought to front and the click is
        /// cancelled. If the lookup throws, the stored ID is cleared and the click continues. Both
        /// copy combos are blocked while the header's U_Closed is "Y".
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            string frmID = frm.DataSources.UserDataSources.Item("ChildFrmID").Value;

            if (!string.IsNullOrEmpty(frmID))
            {
                try
                {
                    frm = ConnectionHolder.Application.Forms.Item(frmID);
                    frm.Select();
                    SetBubbleEvent(false);
                }
                catch { frm.DataSources.UserDataSources.Item("ChildFrmID").Value = ""; }
            }

            if (itemEvent.ItemUID == "CpyFrom")
            {
                // frm is reset to the current form because the block above may have pointed it at
                // the child form.
                frm = itemEvent.CurrentForm;
                if (frm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_Closed", 0).Trim() == "Y")
                {
                    SetBubbleEvent(false);
                    return;
                }
            }
            else if (itemEvent.ItemUID == "CpyTo")
            {
                frm = itemEvent.CurrentForm;
                if (frm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_Closed", 0).Trim() == "Y")
                {
                    SetBubbleEvent(false);
                    return;
                }
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.DBDataSource lines = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            switch (itemEvent.ColUID)
            {
                case "occol":
                case "oncol":
                    string code = lines.GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                    // The stored operation code is passed through Technology.GetOperationCode
                    // before the master data form opens. Resources are handled the same way
                    // through GetResourceCode.
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", Technology.GetOperationCode(string.Empty, code), ProcessForce.API.Core.ObjectTypes.Operation, false);
                    SetBubbleEvent(false);
                    break;
                case "rncol":
                case "rccol":
                    string resCode = lines.GetValue("U_RscCode", itemEvent.Row - 1).Trim();
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", Technology.GetResourceCode(string.Empty, resCode), ProcessForce.API.Core.ObjectTypes.Resource, false);
                    SetBubbleEvent(false);
                    break;
                case "bdcol":

                    string baseEntryNum = lines.GetValue("U_BaseEntry", itemEvent.Row - 1).Trim();
                    // Opens the line's base entry as an operation time recordings adjustment
                    // document.
                    FormOpener.OpenDocumentForm("DORBEFEN_87", baseEntryNum, ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment);
                    SetBubbleEvent(false);
                    break;
                case "mdcol":
                    // Despite the variable name, the value read is the row's manufacturing order
                    // DocEntry, which is used to open the order.
                    string date = lines.GetValue("U_MORDocEntry", itemEvent.Row - 1).Trim();
                    FormOpener.OpenDocumentForm("DORBEFEN_6", date, ProcessForce.API.Core.ObjectTypes.ManOrder);
                    SetBubbleEvent(false);
                    break;
                case "Project":
                    string prCode = lines.GetValue("U_Project", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(prCode))
                    {
                        break;
                    }
                    else
                    {
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProjectCodes, string.Empty, prCode);
                        SetBubbleEvent(false);
                        break;
                    }
                case "Dim1":
                    string ocrCodeVal = lines.GetValue("U_OcrCode", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(ocrCodeVal))
                    {
                        break;
                    }
                    else
                    {
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, string.Empty, ocrCodeVal);
                        SetBubbleEvent(false);
                        break;
                    }
                case "Dim2":
                    string ocrCodeVal2 = lines.GetValue("U_OcrCode2", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(ocrCodeVal2))
                    {
                        break;
                    }
                    else
                    {
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, string.Empty, ocrCodeVal2);
                        SetBubbleEvent(false);
                        break;
                    }
                case "Dim3":
                    string ocrCodeVal3 = lines.GetValue("U_OcrCode3", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(ocrCodeVal3))
                    {
                        break;
                    }
                    else
                    {
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, string.Empty, ocrCodeVal3);
                        SetBubbleEvent(false);
                        break;
                    }
                case "Dim4":
                    string ocrCodeVal4 = lines.GetValue("U_OcrCode4", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(ocrCodeVal4))
                    {
                        break;
                    }
                    else
                    {
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, string.Empty, ocrCodeVal4);
                        SetBubbleEvent(false);
                        break;
                    }
                case "Dim5":
                    string ocrCodeVal5 = lines.GetValue("U_OcrCode5", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(ocrCodeVal5))
                    {
                        break;
                    }
                    else
                    {
                        ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, string.Empty, ocrCodeVal5);
                        SetBubbleEvent(false);
                        break;
                    }
                case "OcrCodeDS":
                    SAPbouiCOM.Form frmAdjust = application.Forms.Item(itemEvent.FormUID);
                    // The distribution rule arrow is handed to the shared handler with this form,
                    // the row and the adjustment object type, and bubbling is cancelled.
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment, "lines", itemEvent.Row, frmAdjust, itemEvent.CurrentForm.UniqueID, CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.OperationTimeRecordingAdjustment.ToString());
                    SetBubbleEvent(false, "");
                    break;
            }
        }
        private void RefreshBaseForm(string docentry, string ObjectType)
        {
            FormOpener.FindFormAndRefresh(ObjectType, ObjectType == "DORBEFEN_OperTRecAdj" ? "@DORBEFEN_OATR" : "@DORBEFEN_OOTR", "DocEntry", docentry, ObjectType == "DORBEFEN_OperTRecAdj" ? ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustment : ProcessForce.API.Core.ObjectTypes.OperationTimeRecording);

        }
    }
}
