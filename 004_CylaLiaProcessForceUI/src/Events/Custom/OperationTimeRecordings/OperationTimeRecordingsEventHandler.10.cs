/*
 * Handles the form events of the operation time recording form (form type DORBEFEN_OperTimeRec)
 * and keeps its header and line matrix in step with a document object. Most handlers use the same
 * round trip: freeze the form, create an empty operation time recording through the factory, load
 * it from the form, change the current line or header through the document's own logic, load it
 * back to the form and unfreeze. A line is addressed by the event's 1-based matrix row minus one.
 * Other handlers replace the standard add with a direct Add call, copy a chosen operation status
 * to related rows, copy the document to an adjustment, fill lines from a data selector, and route
 * choose-from-list and link-arrow clicks to custom forms. Many handlers call SetBubbleEvent(false)
 * so the platform skips its default handling after the handler has done its own.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings;
using CylaLia.ProcessForce.UI.Forms.Custom.SelectDistributionRuleForm;
using CylaLia.ProcessForce.UI.Tools;
using System.Collections.Generic;
using System.Linq;
using CT=CylaLia.Core;
using System.Linq.Expressions;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    using System;
    using System.Collections;
    
    using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingAdjustment;
    
    using CylaLia.Core.UI.Attributes;
    
    using CylaLia.ProcessForce.Tools;
    
    using CylaLia.Core.UI.Events;

    using CylaLia.Core.UI.Tools;
    
    using SAPbouiCOM;
    
    using CylaLia.ProcessForce.API.Enumerators;
    
    using CylaLia.Core;
    
    using CylaLia.Core.Connection;
    
    using SAPbobsCOM;
    
    using Matrix = SAPbouiCOM.Matrix;
    
    using CylaLia.ProcessForce.API.Exceptions;
    
    using CylaLia.Core.DI.Enums;

    /// <summary>
    /// Uses the same form type string that HandleEvent and OnDataSelectionAfter compare against, so
    /// all three must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTimeRec")]
    internal class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Matrix column IDs whose validated change makes OnValidateAfter recalculate the edited
        /// line. U_NetQty and recqccol re-set their quantity; any other listed column recomputes
        /// the duration. An event without a column ID never matches.
        /// </summary>
        static string[] colstovalidate = { "edcol", "etcol", "sdcol", "nrRes", "stcol", "U_NetQty", "recqccol" };
        /// <summary>
        /// Builds the layout resizer and the restore/adjust helper once for each handler instance.
        /// OnFormResizeAfter dereferences both, so they must exist before the first resize event.
        /// </summary>
        public OperationTimeRecordingsEventHandler()
        {
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public void InitializeFormResizeInfo()
        {
            // The layout XML path is joined to Environment.CurrentDirectory. It resolves only when
            // the process's working directory contains the UI\Forms\Custom\OperationTimeRecordings
            // folder.
            this.formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\OperationTimeRecordings\\DORBEFEN_OperationTimeRecordingsForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the helper's DisableEventAfterResize flag is set, neither the helper nor the
            // layout resize runs for this event.
            if (this.formRestoreAdjHelper.DisableEventAfterResize)
            {
                return;
            }

            Form CurrentForm = this.application.Forms.Item(itemEvent.FormUID);
            // The helper sees every resize, even of a hidden form. The layout resize below runs
            // only for a visible form.
            formRestoreAdjHelper.OnFormResize(CurrentForm, ref itemEvent);

            if (CurrentForm.Visible)
            {
                this.formresizer.Resize(ref CurrentForm);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string itemuid = itemEvent.ItemUID;
            switch (itemuid)
            {
                // Item "1" is the form's main button. After a press in add mode, the form is
                // reloaded through a fresh document whose Series is replaced by the default
                // series, so the next entry starts on that series.
                case "1":
                    {
                        var frm = itemEvent.CurrentForm;
                        if (frm.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            UIUDOBean uibean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
                            uibean.LoadFromForm(frm);

                            ((API.Documents.OperationTimeRecording.OperationTimeRecording)uibean).Series = OperationTimeRecordingsForm.GetDefaultSeries();
                            uibean.LoadToForm(frm);
                        }
                    }
                    break;

                // Toggling the resource-calendar checkbox recomputes every line's duration, and
                // only in add mode. When rscUDS equals "Y" in any letter case, the duration comes
                // from the resource calendar; otherwise the plain calculation is used.
                case "useRscCbx":
                    {
                        var frm = itemEvent.CurrentForm;
                        var rscUDS = frm.DataSources.UserDataSources.Item("rscUDS");
                        if (frm.Mode == BoFormMode.fm_ADD_MODE)
                        {
                            
                            // The factory result is cast with as to the document interface and
                            // later cast back to UIUDOBean. One object serves both as the typed
                            // document and as the loader to and from the form.
                            var uibean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                            ((UIUDOBean)uibean).LoadFromForm(frm);
                            if (rscUDS.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                            {
                                foreach (var l in uibean.Lines)
                                    l.CalculateDurationBaseOnResourceCalendar();
                            }
                            else
                            {
                                foreach (var l in uibean.Lines)
                                    l.CalculateDuration();
                            }
                            ((UIUDOBean)uibean).LoadToForm(frm);
                        }
                    }
                    break;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The form is frozen before any change. The outer finally unfreezes and releases
                // it, even when the code below returns early or throws.
                form.Freeze(true);

                var eventInfo = itemEvent.CFL_Event;
                try
                {
                    // An early return here still passes through every enclosing finally, so the
                    // event info and the form are released on that path too.
                    if (eventInfo == null) return;

                    var choseValues = eventInfo.SelectedObjects;
                    try
                    {
                        if (choseValues == null) return;

                        // The whole form is loaded into a fresh document, so the chosen value is
                        // applied by the document's line setter and then written back with every
                        // other field.
                        var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        ((UIUDOBean)bean).LoadFromForm(form);
                        // The two account lists are tested in their own if, outside the else-if
                        // chain that follows. Each branch takes the first selected record (index
                        // 0) and writes it to line Row - 1. For example, a pick in matrix row 3
                        // sets line index 2.
                        if (eventInfo.ChooseFromListUID == "CFL_Acc_Code" || eventInfo.ChooseFromListUID == "CFL_Acc_Code2")
                        {
                            bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                            bean.Lines.U_AcctCode = choseValues.GetValue("AcctCode", 0).ToString();
                        }
                        if (eventInfo.ChooseFromListUID == "CFL_Project")
                        {
                            bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                            bean.Lines.U_Project = choseValues.GetValue("PrjCode", 0).ToString();
                        }
                        else if (eventInfo.ChooseFromListUID == "CFL_Dim1")
                        {
                            bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // Dim1 to Dim5 all read the OcrCode column of the selection, but they
                            // store it in U_OcrCode through U_OcrCode5 respectively.
                            bean.Lines.U_OcrCode = choseValues.GetValue("OcrCode", 0).ToString();

                        }
                        else if (eventInfo.ChooseFromListUID == "CFL_Dim2")
                        {
                            bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                            bean.Lines.U_OcrCode2 = choseValues.GetValue("OcrCode", 0).ToString();

                        }
                        else if (eventInfo.ChooseFromListUID == "CFL_Dim3")
                        {
                            bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                            bean.Lines.U_OcrCode3 = choseValues.GetValue("OcrCode", 0).ToString();

                        }
                        else if (eventInfo.ChooseFromListUID == "CFL_Dim4")
                        {
                            bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                            bean.Lines.U_OcrCode4 = choseValues.GetValue("OcrCode", 0).ToString();

                        }
                        else if (eventInfo.ChooseFromListUID == "CFL_Dim5")
                        {
                            bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                            bean.Lines.U_OcrCode5 = choseValues.GetValue("OcrCode", 0).ToString();
                        }
                        ((UIUDOBean)bean).LoadToForm(form);
                    }
                    finally
                    {
                        // COM objects are released in reverse order of acquisition: the selected
                        // objects here, then the event info, then the form in the outermost
                        // finally.
                        CT.DI.Tools.Memory.ReleaseComObject(choseValues);
                    }
                }
                finally
                {
                    CT.DI.Tools.Memory.ReleaseComObject(eventInfo);
                }
            }
            catch (UDOException uEx)
            {
                // Only a UDOException is shown on the status bar. Any other exception propagates
                // after the finally blocks have unfrozen and released the form.
                ConnectionHolder.Application.StatusBar.SetText(uEx.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                form.Freeze(false);
                CT.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // The standard add of the main button in add mode is replaced. The document is added
            // here, and the default action is cancelled whether the add succeeds or fails.
            if (itemEvent.ItemUID == "1" && frm.Mode == BoFormMode.fm_ADD_MODE)
            {
                // Records whether a transaction was already open. The catch then rolls back only a
                // transaction that started during this Add, and leaves an outer transaction
                // untouched.
                bool hadTransaction = ConnectionHolder.InTransaction(string.Empty);
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var uibean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                    ((UIUDOBean)uibean).LoadFromForm(form);
                    // Add returns 0 on success. Any other value turns ErrorDescription into an
                    // exception, which the catch below shows on the status bar.
                    if (uibean.Add() == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText("Operation completed successfully.",
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
                        // Setting add mode clears the form for the next document. The default
                        // Series is then written straight into row 0 of the header data source,
                        // and a fresh document round trip refreshes the remaining fields from it.
                        form.Mode = BoFormMode.fm_ADD_MODE;

                        uibean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        var defSeries = OperationTimeRecordingsForm.GetDefaultSeries();
                        form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").SetValue("Series", 0, defSeries.ToString());
                        
                        ((UDOBean)uibean).LoadFromForm(form);
                        ((UDOBean)uibean).LoadToForm(form);

                        // Cancels the platform's own processing of the press, because the document
                        // has already been added by the call above.
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        throw new Exception(uibean.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back only when no transaction existed before and one is open now.
                    if (!hadTransaction && ConnectionHolder.InTransaction(string.Empty))
                    {
                        ConnectionHolder.EndTransaction(string.Empty, BoWfTransOpt.wf_RollBack);
                    }
                    // On failure the press is also cancelled, so the entered data stays on the
                    // form and the error message is shown instead.
                    SetBubbleEvent(false);
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_OperTimeRec are handled. The comparison is
            // ordinal and case-sensitive.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
        }


        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Nothing runs unless the event reports that the item's value actually changed.
            if (itemEvent.ItemChanged)
            {
                switch (itemEvent.ItemUID)
                {
                    case "CpyTo":
                        {
                            var frm = itemEvent.CurrentForm;
                            var cmbBtn = (ButtonCombo)frm.Items.Item(itemEvent.ItemUID).Specific;
                            // The selected value is read before ReloadCopyToButton rebuilds the
                            // options, because rebuilding removes every valid value, including the
                            // selected one.
                            var _value = cmbBtn.Selected.Value.Trim();

                            // Rebuilding restores the button caption and its single TOADT option
                            // after every selection, so the button keeps looking like a plain
                            // menu.
                            ReloadCopyToButton(cmbBtn);

                            if (_value == "TOADT")
                            {
                                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                                ((UIUDOBean)bean).LoadFromForm(frm);

                                // The copy runs only when no filled line has fewer than one
                                // resource. For example, a filled line with U_NrOfResources 0
                                // blocks the copy and shows the translated error, while unfilled
                                // rows are not checked.
                                if (bean.Lines.Where(l => (l as OperationTimeRecordingLines).IsRowFilled() && l.U_NrOfResources < 1).Count() == 0)
                                {
                                    CopyToAdtUDO(frm);
                                }
                                else
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"), 
                                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                                }
                            }
                        }

                        break;

                    case "lines":
                        // Status propagation: the status chosen in one row is copied to every
                        // other row that has the same base entry and whose base line is in the
                        // related set for that operation. Row 0 is ignored.
                        if (itemEvent.ColUID == "oprstat" && itemEvent.Row > 0)
                        {
                            var frm = itemEvent.CurrentForm;
                            var dbds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
                            var statusUDS = frm.DataSources.UserDataSources.Item("OprStatus");
                            var m = frm.Items.Item(itemEvent.ItemUID).Specific as Matrix;

                            try
                            {
                                frm.Freeze(true);
                                // GetLineData reads matrix row Row into the data sources at the
                                // current offset, so Offset must point at that row first.
                                // Afterwards statusUDS holds the chosen status.
                                dbds.Offset = itemEvent.Row - 1;
                                m.GetLineData(itemEvent.Row);
                                var status = statusUDS.Value.Trim();
                                // Offset goes back to 0 so that the GetValue calls with explicit
                                // row indexes read by row number.
                                dbds.Offset = 0;
                                var be = dbds.GetValue("U_BaseEntry", itemEvent.Row - 1).Trim();
                                var bl = dbds.GetValue("U_BaseLineNum", itemEvent.Row - 1).Trim();

                                // Related base line numbers are returned as strings, so they can
                                // be compared directly with the trimmed data source text.
                                var references = this.GetLineNumsForOperation(be, bl);


                                for (var i = 0; i < dbds.Size; i++)
                                {
                                    // The changed row itself is skipped, because it already shows
                                    // the new status.
                                    if (i == itemEvent.Row - 1) continue;
                                    var be1 = dbds.GetValue("U_BaseEntry", i).Trim();
                                    var bl1 = dbds.GetValue("U_BaseLineNum", i).Trim();

                                    if (be1 == be && references.Contains(bl1))
                                    {
                                        // SetLineData writes the data sources at the current
                                        // offset into matrix row i + 1. The offset and the status
                                        // value are therefore both set for each target row before
                                        // the write.
                                        dbds.Offset = i;
                                        statusUDS.Value = status;
                                        m.SetLineData(i + 1);
                                    }
                                }
                            }
                            finally
                            {
                                // The offset is reset even when an exception occurs, so later
                                // reads of the data source start again from row 0.
                                dbds.Offset = 0;
                                frm.Freeze(false);
                            }
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Runs the technology query for one document entry and line, and returns the first column
        /// of each record as text. Both arguments must parse as Int32, or Convert.ToInt32 throws.
        /// An empty result gives an empty list.
        /// </summary>
        private List<string> GetLineNumsForOperation(string docentry, string doclinenum)
        {
            using (var rs = API.Queries.Query.TechnologyQueries.GetLineNumsForOperation(string.Empty, Convert.ToInt32(docentry), Convert.ToInt32(doclinenum)))
            {
                var res = new List<string>();
                if (rs.RecordCount == 0) { return res; }

                for (var i = 0; i < rs.RecordCount; i++)
                {
                    res.Add(rs.Fields.Item(0).Value.ToString());
                    // The cursor moves forward once per record, so the loop visits RecordCount
                    // records in query order.
                    rs.MoveNext();
                }
                return res;
            }
        }
        /// <summary>
        /// Runs the same query as GetLineNumsForOperation but keeps the values as integers, for
        /// comparison with the lines' U_BaseLineNum in OnDataSelectionAfter. Field values are added
        /// directly, so at run time they must already be integers.
        /// </summary>
        private List<int> GetLineNumsForOperationInt(string docentry, string doclinenum)
        {
            using (var rs = API.Queries.Query.TechnologyQueries.GetLineNumsForOperation(string.Empty, Convert.ToInt32(docentry), Convert.ToInt32(doclinenum)))
            {
                var res = new List<int>();
                if (rs.RecordCount == 0) { return res; }

                for (var i = 0; i < rs.RecordCount; i++)
                {
                    res.Add(rs.Fields.Item(0).Value);
                    rs.MoveNext();
                }
                return res;
            }
        }


        /// <summary>
        /// Creates an adjustment from the saved recording's DocEntry, gives it the default series
        /// and number, and shows it in a newly loaded DORBEFEN_87 form. The header DocEntry must be
        /// numeric; an empty value makes Convert.ToInt32 throw.
        /// </summary>
        private void CopyToAdtUDO(Form frm)
        {
            var DocEntry = frm.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("DocEntry", 0).Trim();
            var bean = (IOperationTimeRecordingAdjustment)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
            bean.CreateAdjustmentFromOperationTimeRecordings(Convert.ToInt32(DocEntry));
            // GetDefaultSeriesForDocument returns the series and fills outSeries through ref. That
            // filled value then becomes the adjustment's DocNum.
            var outSeries =0;
            ((API.Documents.OperationTimeRecordingAdjustment.OperationTimeRecordingAdjustment)bean).Series = CT.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_OperTRecAdj", ref outSeries);
            ((API.Documents.OperationTimeRecordingAdjustment.OperationTimeRecordingAdjustment)bean).DocNum = outSeries;

            // The destination form is loaded first and the adjustment is then written into it.
            // Nothing is saved by this method.
            var destForm = CT.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            ((UIUDOBean)bean).LoadToForm(destForm);
        }

        private void ReloadCopyToButton(ButtonCombo btn)
        {
            // Removing index 0 until the count reaches zero clears all options, however many there
            // are.
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove((object)0, BoSearchKey.psk_Index);
            }


            btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyTo");

            // TOADT is the value OnComboSelectAfter tests for, so the two strings must match.
            btn.ValidValues.Add("TOADT", 
                Translation.GetTranslatedMessage("DORBEFEN_OperationsTimeRecortigcoyToAdt"));
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // ChildFrmID holds the unique ID of a form opened from this one. While the ID is set
            // and that form still exists, a click here brings the child forward and is cancelled.
            var chldFrmId = frm.DataSources.UserDataSources.Item("ChildFrmID").Value;
            if (!string.IsNullOrEmpty(chldFrmId))
            {
                try
                {
                    var chldFrm = ConnectionHolder.Application.Forms.Item(chldFrmId);
                    chldFrm.Select();
                    this.SetBubbleEvent(false);
                }
                catch
                {
                    // Forms.Item throws when the child form no longer exists. The stored ID is
                    // then cleared, so later clicks go through normally.
                    frm.DataSources.UserDataSources.Item("ChildFrmID").Value = "";
                }
            }

            switch (itemEvent.ItemUID)
            {
                case "CpyTo":
                    // The copy-to button is blocked for a closed document, meaning header U_Closed
                    // equals "Y".
                    if (frm.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("U_Closed", 0).Trim() == "Y")
                        this.SetBubbleEvent(false);

                    break;
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "lines":
                    // Column decol takes a duration typed by the user. The text must parse as a
                    // time span; otherwise validation is cancelled and focus stays in the cell.
                    if (itemEvent.ColUID == "decol")
                    {
                        if (itemEvent.ItemChanged)
                        {
                            var frm = itemEvent.CurrentForm;
                            var mt = frm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
                            if (
                                TimeBookingTools.ConvertStringToTimeSpan(
                                    ((EditText)mt.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim(),
                                    out var retTime))
                            {
                                try
                                {
                                    frm.Freeze(true);
                                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                                    ((UIUDOBean)bean).LoadFromForm(frm);
                                    bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                                    // The parsed value is stored as U_WorkingHours on the edited
                                    // line (Row - 1) and written back to the form with the rest of
                                    // the document.
                                    bean.Lines.U_WorkingHours = retTime.Value;
                                    ((UIUDOBean)bean).LoadToForm(frm);

                                }
                                finally
                                {
                                    frm.Freeze(false);
                                }
                            }
                            else
                            {
                                this.SetBubbleEvent(false);
                            }
                        }
                    }
                    break;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A changed porDatBox only triggers a full load from the form and back. Any exception
            // is ignored, and the form is still unfrozen.
            if (itemEvent.ItemUID == "porDatBox" && itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                    ((UIUDOBean)bean).LoadFromForm(form);

                    ((UIUDOBean)bean).LoadToForm(form);
                }
                catch
                {
                }
                finally
                {
                    form.Freeze(false);
                }
            }

            // This check runs for any item whose column ID is in colstovalidate; the item ID
            // itself is not tested.
            if (colstovalidate.Contains(itemEvent.ColUID) && itemEvent.ItemChanged)
            {
                var frm = itemEvent.CurrentForm;
                var rscUDS = frm.DataSources.UserDataSources.Item("rscUDS");
                try
                {
                    frm.Freeze(true);
                    try
                    {
                        var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        ((UIUDOBean)bean).LoadFromForm(frm);
                        bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                        if(itemEvent.ColUID == "U_NetQty")
                        {
                            // The quantity is set one higher and then back to the stored value, so
                            // the line ends with the same quantity it had before.
                            var nr = bean.Lines.U_NetQty;
                            bean.Lines.U_NetQty += 1;
                            bean.Lines.U_NetQty = nr;
                        }
                        else if (itemEvent.ColUID == "recqccol")
                        {
                            var rr = bean.Lines.U_ReceiptedQty;
                            bean.Lines.U_ReceiptedQty += 1;
                            bean.Lines.U_ReceiptedQty = rr;
                        }
                        else if (rscUDS.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bean.Lines.CalculateDurationBaseOnResourceCalendar();
                        }
                        else
                        {
                            bean.Lines.CalculateDuration();
                        }
                        ((UIUDOBean)bean).LoadToForm(frm);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    frm.Freeze(false);
                }
            }

            // Emptying the OcrCodeDS cell of a line also clears that line's distribution codes
            // through the shared distribution rule handler.
            if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("lines") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                var m = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                if (string.IsNullOrEmpty((m.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as SAPbouiCOM.EditText).Value))
                {
                    var frm = this.application.Forms.Item(itemEvent.FormUID);
                    Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.OperationTimeRecording, itemEvent.ItemUID, itemEvent.Row, frm);
                }
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A click in the U_CTask column runs CheckClosed on that line and writes the result
            // back to the form.
            if (itemEvent.ItemUID == "lines" && itemEvent.ColUID == "U_CTask")
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                    ((UIUDOBean)bean).LoadFromForm(itemEvent.CurrentForm);
                    bean.Lines.SetCurrentLine(itemEvent.Row - 1);
                    (bean.Lines as OperationTimeRecordingLines).CheckClosed();
                    ((UIUDOBean)bean).LoadToForm(itemEvent.CurrentForm);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Adds a time stored as an HHMM integer to a date. For example, 45 adds 45 minutes, and
        /// 1330 adds 13 hours and 30 minutes. A value below 100 is taken as minutes only.
        /// </summary>
        private DateTime GetDate(DateTime date, int time)
        {
            if (time < 100)
            {
                return date.AddMinutes(time);
            }
            else
            {
                // For 1330, 1330 / 100 is 13 hours and 1330 % 100 is 30 minutes.
                var hours = (int)Math.Floor((double)(time / 100));
                var time2 = time % 100;
                return date.AddHours(hours).AddMinutes(time2);
            }
        }

        private Dictionary<RecordingTimeType, Tuple<DateTime, DateTime>> UpdateTimesForOperationRow(int morDocEntry, int lineNum)
        {
            var retDic = new Dictionary<RecordingTimeType, Tuple<DateTime, DateTime>>();
            var qm = new CT.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_MOR16";
            qm.SetSimpleResultFields(new string[] { "U_RunStartDate", "U_RunStartTime"
                , "U_RunEndDate", "U_RunEndTime"
                , "U_QueueStartDate", "U_QueueStartTime"
                , "U_QueueEndDate", "U_QueueEndTime"
                , "U_SetupStartDate", "U_SetupStartTime"
                , "U_SetupEndDate", "U_SetupEndTime"
                , "U_StockStartDate", "U_StockStartTime"
                , "U_StockEndDate" , "U_StockEndTime" });
            qm.SetSimpleWhereFields(new string[] { "DocEntry", "U_LineNum" });

            using (var rst = qm.ExecuteSimpleParameters(string.Empty, morDocEntry, lineNum))
            {
                rst.MoveFirst();
                // Each date column is combined with its HHMM time column through GetDate.
                var queueBD = GetDate(rst.Fields.Item("U_QueueStartDate").Value, rst.Fields.Item("U_QueueStartTime").Value);
                var queueED = GetDate(rst.Fields.Item("U_QueueEndDate").Value, rst.Fields.Item("U_QueueEndTime").Value);

                var processBD = GetDate(rst.Fields.Item("U_RunStartDate").Value, rst.Fields.Item("U_RunStartTime").Value);
                var processED = GetDate(rst.Fields.Item("U_RunEndDate").Value, rst.Fields.Item("U_RunEndTime").Value);

                var setupBD = GetDate(rst.Fields.Item("U_SetupStartDate").Value, rst.Fields.Item("U_SetupStartTime").Value);
                var setupED = GetDate(rst.Fields.Item("U_SetupEndDate").Value, rst.Fields.Item("U_SetupEndTime").Value);

                var stockBD = GetDate(rst.Fields.Item("U_StockStartDate").Value, rst.Fields.Item("U_StockStartTime").Value);
                var stockED = GetDate(rst.Fields.Item("U_StockEndDate").Value, rst.Fields.Item("U_StockEndTime").Value);

                // The dictionary gets exactly one entry per time type, which OnDataSelectionAfter
                // looks up by each line's type.
                retDic.Add(RecordingTimeType.Queue, new Tuple<DateTime, DateTime>(queueBD, queueED));
                retDic.Add(RecordingTimeType.Run, new Tuple<DateTime, DateTime>(processBD, processED));
                retDic.Add(RecordingTimeType.Stock, new Tuple<DateTime, DateTime>(stockBD, stockED));
                retDic.Add(RecordingTimeType.Setup, new Tuple<DateTime, DateTime>(setupBD, setupED));

                return retDic;
            }
        }

        /// <summary>
        /// Fills matrix lines from the rows chosen in the custom data selector. Each selected
        /// operation produces one line for each time type that has planned time, or a single Run
        /// line when none does. The lines are then written back to the form in one load.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            // Data selections made from other master forms are ignored.
            if ("DORBEFEN_OperTimeRec" != evargs.MasterFormTypeEx)
            {
                return;
            }
            Form form = ConnectionHolder.Application.Forms.Item(FormUID);
            try
            {
                form.Freeze(true);
                var bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                ((UIUDOBean)bean).LoadFromForm(form);         
                var counter = 0;
                var deltarows = 0;
                // The values are keyed by an integer and hold maps from column name to value. The
                // loop visits them in key order.
                foreach (var item in (SortedList<int, Dictionary<string, object>>)evargs.Values)
                {
                    var references = GetLineNumsForOperationInt(item.Value["DocEntry"].ToString(), item.Value["U_LineNum"].ToString());

                    // An existing line of the same order whose base line is a related operation
                    // supplies the status for all new lines of this item. With no match, the
                    // status is an empty string.
                    var op = bean.Lines.FirstOrDefault(p => p.U_BaseEntry == (int)item.Value["DocEntry"] && references.Contains(p.U_BaseLineNum));
                    var status = string.Empty;
                    if (op != null) status = op.OperationStatus;
                    var dic = this.UpdateTimesForOperationRow((int)item.Value["DocEntry"], (int)item.Value["U_LineNum"]);
                    var flag = false;
                    // One pass per time type, in the order Queue, Setup, Run, Stock.
                    for (var i = 0; i < 4; i++)
                    {
                        var timeUDSName = string.Empty;
                        var type = RecordingTimeType.Setup;
                        var eff = TimeSpan.Zero;
                        switch (i)
                        {
                            case 0:
                                timeUDSName = "U_QueueTime";
                                type = RecordingTimeType.Queue;
                                // Totals are in seconds. For example, 5400 gives an effort of 1
                                // hour 30 minutes.
                                eff = TimeSpan.FromSeconds((int)item.Value["U_QueueTotal"]);
                                break;
                            case 1:
                                timeUDSName = "U_SetupTime";
                                eff = TimeSpan.FromSeconds((int)item.Value["U_SetupTotal"]);
                                type = RecordingTimeType.Setup;
                                break;
                            case 2:
                                timeUDSName = "U_RunTime";
                                eff = TimeSpan.FromSeconds((int)item.Value["U_RunTotal"]);
                                type = RecordingTimeType.Run;
                                break;
                            case 3:
                                eff = TimeSpan.FromSeconds((int)item.Value["U_StockTotal"]);
                                timeUDSName = "U_StockTime";
                                type = RecordingTimeType.Stock;
                                break;
                        }
                        // A type gets a line only when its planned time column is above zero. The
                        // value is unboxed as double, so the selector must supply doubles for
                        // these columns.
                        if ((double)item.Value[timeUDSName] > 0)
                        {
                            // Lines are written from the row where the selection was made, one row
                            // further down for each line added. Example: Row 2, and the first item
                            // has Setup and Run times; its lines go to indexes 1 and 2, deltarows
                            // becomes 2, and the next item starts at index 3.
                            bean.Lines.SetCurrentLine(evargs.Row - 1 + deltarows);
                            bean.Lines.U_BaseDocNum = item.Value["DocNum"].ToString();
                            bean.Lines.U_BaseEntry = (int)item.Value["DocEntry"];
                            bean.Lines.U_BaseLineNum = (int)item.Value["U_LineNum"];
                            bean.Lines.U_OprCode = (string)item.Value["U_OprCode"];
                            bean.Lines.U_RscCode = (string)item.Value["U_RscCode"];
                            bean.Lines.U_TimeType = type;
                            if (type == RecordingTimeType.Run)
                            {
                                // Only Run lines take the resource count from the selection; lines
                                // of the other types use 1.
                                bean.Lines.U_NrOfResources = (int)item.Value["U_NrOfResources"];
                            }
                            else
                            {
                                bean.Lines.U_NrOfResources = 1;
                            }
                            bean.Lines.OperationStatus = status;
                            // Start and end dates and times come from the planned pair for this
                            // line's type.
                            bean.Lines.U_StartDate = dic[type].Item1;
                            bean.Lines.U_StartTime = dic[type].Item1;
                            ((OperationTimeRecordingLines)bean.Lines).U_Effort = eff;
                            bean.Lines.U_EndDate = dic[type].Item2;
                            bean.Lines.U_EndTime = dic[type].Item2;

                            bean.Lines.U_Project = (string)item.Value["U_Project"];
                            bean.Lines.U_OcrCode = (string)item.Value["U_OcrCode"];
                            bean.Lines.U_OcrCode2 = (string)item.Value["U_OcrCode2"];
                            bean.Lines.U_OcrCode3 = (string)item.Value["U_OcrCode3"];
                            bean.Lines.U_OcrCode4 = (string)item.Value["U_OcrCode4"];
                            bean.Lines.U_OcrCode5 = (string)item.Value["U_OcrCode5"];
                            // The duration is calculated after the start, end and effort are set,
                            // and before the receipted quantity is assigned.
                            bean.Lines.CalculateDuration();
                            bean.Lines.U_ReceiptedQty = (double)item.Value["U_Qty"];
                            bean.Lines.Add();
                            deltarows++;
                            // flag records that this item has produced at least one line, which
                            // rules out the fallback on the last pass.
                            flag = true;
                        }
                        else if (!flag && i == 3)
                        {
                            // Fallback on the last pass when no type had planned time: one Run
                            // line with the Run effort and Run dates is written, so every selected
                            // operation yields at least one line.
                            bean.Lines.SetCurrentLine(evargs.Row - 1 + deltarows);
                            bean.Lines.U_BaseDocNum = item.Value["DocNum"].ToString();
                            bean.Lines.U_BaseEntry = (int)item.Value["DocEntry"];
                            bean.Lines.U_BaseLineNum = (int)item.Value["U_LineNum"];
                            bean.Lines.U_OprCode = (string)item.Value["U_OprCode"];
                            bean.Lines.U_RscCode = (string)item.Value["U_RscCode"];
                            type = RecordingTimeType.Run;
                            eff = TimeSpan.FromSeconds((int)item.Value["U_RunTotal"]);
                            bean.Lines.U_TimeType = type;
                            if (type == RecordingTimeType.Run)
                            {
                                bean.Lines.U_NrOfResources = (int)item.Value["U_NrOfResources"];
                            }
                            else
                            {
                                bean.Lines.U_NrOfResources = 1;
                            }
                            bean.Lines.OperationStatus = status;
                            bean.Lines.U_StartDate = dic[type].Item1;
                            bean.Lines.U_StartTime = dic[type].Item1;
                            ((OperationTimeRecordingLines)bean.Lines).U_Effort = eff;
                            bean.Lines.U_EndDate = dic[type].Item2;
                            bean.Lines.U_EndTime = dic[type].Item2;

                            bean.Lines.U_Project = (string)item.Value["U_Project"];
                            bean.Lines.U_OcrCode = (string)item.Value["U_OcrCode"];
                            bean.Lines.U_OcrCode2 = (string)item.Value["U_OcrCode2"];
                            bean.Lines.U_OcrCode3 = (string)item.Value["U_OcrCode3"];
                            bean.Lines.U_OcrCode4 = (string)item.Value["U_OcrCode4"];
                            bean.Lines.U_OcrCode5 = (string)item.Value["U_OcrCode5"];
                            bean.Lines.CalculateDuration();
                            bean.Lines.U_ReceiptedQty = (double)item.Value["U_Qty"];
                            bean.Lines.Add();
                            deltarows++;
                            
                        }
                    }

                    counter++;
                }
                ((API.Documents.OperationTimeRecording.OperationTimeRecording)bean).UpdateJournalReferences();
                ((UIUDOBean)bean).LoadToForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Configures the shared static DataSelectorForm and opens it in place of a standard
        /// choose-from-list. The data table depends on the choose-from-list ID; an unknown ID
        /// leaves the table that was set before.
        /// </summary>
        private void OpenCustomCFL(string formuid, ref PItemEvent itemEvent, string cflevent)
        {
            DataSelectorForm.FormUid = formuid;
            switch (cflevent)
            {
                case "DORBEFEN_OprCode":
                    DataSelectorForm.DataTable = QueryForSelectorMOR;
                    break;
                case "DORBEFEN_OprCode1":
                case "DORBEFEN_OprCode1.1":
                    DataSelectorForm.DataTable = QueryForSelectorOPR;
                    break;
                case "DORBEFEN_OprCode2":
                case "DORBEFEN_OprCode2.1":
                    DataSelectorForm.DataTable = QueryForSelectorRSC;
                    break;
                default:
                    break;
            }

            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfResources");
            DataSelectorForm.InfoMessage = "";
            // Only the first six grid columns are visible. Captions are given for the first eight
            // columns.
            DataSelectorForm.GridVisibles = new bool[]
            {
                true,   //DOC LINE
                true,   //OPR CODE                                
                true,   //OPR NAME
                true,   //OPR SEQ
                true,  //RESOURCE CODE                               
                true,  //RESOURCE NAME
                false,  //DOCENTRY       
                false,  //LINE NUM
                false,  
                false,   
                false,    
                false,          
                false,                
                false,                 
                false,  
                false, 
                false,                                      
                false,  
                false,
                false,                                     
                false,   
                false,  
                false,  
                false
            };
            DataSelectorForm.GridCaptions = new string[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_DOCNUMCOLUMN"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprCode"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprName"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprSequence"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscCode"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscName"),
                "DocEntry",
                "LineNum"
            };
            DataSelectorForm.AllowCollapsed = false;
            // Opens the selector under ID CFL1 for this item event; its result comes back through
            // OnDataSelectionAfter.
            DataSelectorForm.OpenForm("CFL1", itemEvent, true);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            // The five DORBEFEN_OprCode IDs open the custom data selector and cancel the standard
            // list.
            switch (cflEvent.ChooseFromListUID)
            {
                case "DORBEFEN_OprCode":
                case "DORBEFEN_OprCode1":
                case "DORBEFEN_OprCode1.1":
                case "DORBEFEN_OprCode2":
                case "DORBEFEN_OprCode2.1":
                    this.OpenCustomCFL(FormUID, ref itemEvent, cflEvent.ChooseFromListUID);
                    this.SetBubbleEvent(false);
                    break;
                case "CFLOcrCodeI":
                    // When UseMultiDimensions returns 0, the distribution rule selection form
                    // replaces the standard list for the CFLOcrCodeI column.
                    if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        this.SetBubbleEvent(false, "");
                    }
                    else
                    {
                        API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                    }
                    break;
            }
        }

        /// <summary>
        /// First tries to apply codes typed into the matrix cell directly. It opens the
        /// DORBEFEN_SDRF form only when no codes were typed or applying them failed.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            var frm = this.application.Forms.Item(ParentForm);
            var modifacationString = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            var fillMatrixDone = false;
            if (!string.IsNullOrEmpty(modifacationString) && itemEvent.ItemUID.Equals("lines"))
            {
                fillMatrixDone = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.OperationTimeRecording, itemEvent.ItemUID, itemEvent.Row, frm, modifacationString);
            }

            if (string.IsNullOrEmpty(modifacationString) || (!fillMatrixDone))
            {
                CT.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                // The just-loaded form is taken as the active form, so nothing may activate
                // another form between loading and this read.
                var _lform = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    _lform.Freeze(true);
                    // Base form, row and object type tell the selection form where to write the
                    // chosen rule back.
                    _lform.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                    _lform.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    var bfr = new List<string>();

                    IOperationTimeRecording bean = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecording);

                    ((UIUDOBean)bean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    _lform.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.OperationTimeRecording.ToString();
                    // The line's current five codes are passed in to preselect the rules in the
                    // opened form.
                    bean.Lines.SetCurrentLine(row - 1);
                    bfr.Add(bean.Lines.U_OcrCode);
                    bfr.Add(bean.Lines.U_OcrCode2);
                    bfr.Add(bean.Lines.U_OcrCode3);
                    bfr.Add(bean.Lines.U_OcrCode4);
                    bfr.Add(bean.Lines.U_OcrCode5);
                    Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.LoadDistributionRules(_lform, bfr.ToArray());
                }
                finally
                {
                    _lform.Freeze(false);
                    // The event is cancelled in the finally, even if loading the rules throws.
                    this.SetBubbleEvent(false, "");
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            var dbds = frm.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");

            switch (itemEvent.ColUID)
            {
                case "occol":
                case "oncol":
                    {
                        var OperationCode = dbds.GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                        // The stored operation code is passed through ItemUtils before the master
                        // data form opens; resources follow the same pattern.
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14",
                            ItemUtils.Technology.GetOperationCode(string.Empty, OperationCode), ObjectTypes.Operation, false);
                        this.SetBubbleEvent(false);
                        break;
                    }
                case "rccol":
                case "rncol":
                    {
                        var ResourceCode = dbds.GetValue("U_RscCode", itemEvent.Row - 1).Trim();
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12",
                            ItemUtils.Technology.GetResourceCode(string.Empty, ResourceCode), ObjectTypes.Resource, false);

                        this.SetBubbleEvent(false);
                        break;
                    }
                case "bdcol":
                    {
                        var DocEntry = dbds.GetValue("U_BaseEntry", itemEvent.Row - 1).Trim();
                        // bdcol opens the base manufacturing order by its DocEntry.
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", DocEntry, ObjectTypes.ManufacturingOrder);
                        this.SetBubbleEvent(false);
                        break;
                    }
                case "Project":
                    {

                        var v = dbds.GetValue("U_Project", itemEvent.Row - 1).Trim();
                        // Project and dimension links act only when the code is not empty. For an
                        // empty code the event is not cancelled, and the default link handling
                        // runs.
                        if (!string.IsNullOrEmpty(v))
                        {
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_ProjectCodes, "",
                                v);
                            this.SetBubbleEvent(false);
                        }
                        break;
                    }
                case "Dim1":
                    {
                        var v = dbds.GetValue("U_OcrCode", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(v))
                        {
                            // All five dimension columns open the same form type, each with its
                            // own code.
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "",
                                v);
                            this.SetBubbleEvent(false);
                        }
                        break;
                    }
                case "Dim2":
                    {
                        var v = dbds.GetValue("U_OcrCode2", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(v))
                        {
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "",
                                v);
                            this.SetBubbleEvent(false);
                        }
                        break;
                    }
                case "Dim3":
                    {
                        var v = dbds.GetValue("U_OcrCode3", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(v))
                        {
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "",
                                v);
                            this.SetBubbleEvent(false);
                        }
                        break;
                    }
                case "Dim4":
                    {
                        var v = dbds.GetValue("U_OcrCode4", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(v))
                        {
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "",
                                v);
                            this.SetBubbleEvent(false);
                        }
                        break;
                    }
                case "Dim5":
                    {
                        var v = dbds.GetValue("U_OcrCode5", itemEvent.Row - 1).Trim();
                        if (!string.IsNullOrEmpty(v))
                        {
                            ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "",
                                v);
                            this.SetBubbleEvent(false);
                        }
                        break;
                    }
                case "OcrCodeDS":
                    {
                        var form = this.application.Forms.Item(itemEvent.FormUID);
                        // OcrCodeDS opens the distribution rule form for the row through the
                        // shared handler, and the default link handling is cancelled.
                        Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.OperationTimeRecording, "lines", itemEvent.Row, form, itemEvent.CurrentForm.UniqueID, Objects.OperationTimeRecording.ToString());
                        this.SetBubbleEvent(false, "");
                    }
                    break;
            }
        }
    }
}
