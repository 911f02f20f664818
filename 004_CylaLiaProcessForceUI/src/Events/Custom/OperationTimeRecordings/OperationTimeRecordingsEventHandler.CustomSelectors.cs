/*
 * Builds operation time recording rows on the "DORBEFEN_OperTimeRec" form from rows picked in a
 * custom selector, and opens the selector windows that supply those picks. A choose-from-list
 * event for one of the custom list ids cancels the standard list and opens the shared
 * DataSelectorForm instead, filled with one of three row sets. After a selection,
 * OnDataSelectionAfter loads the form into an operation time recording document, writes lines for
 * each picked row, and loads the document back into the form. For the distribution rule list, the
 * codes already typed into the matrix are applied directly, or else the rule selection form opens
 * with the parent form and row stored so it can find the line it serves.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools.DataSelector;
    using CylaLia.Core.Translations;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.DistributionRules;
    using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
    using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

    using SAPbouiCOM;

    using CheckBox = SAPbouiCOM.CheckBox;
    using ComboBox = SAPbouiCOM.ComboBox;

    [EnableEvent("DORBEFEN_OperTimeRec")]
    internal partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs for every data selection but acts only when the selector was opened from the
        /// operation time recording form. Each picked row yields one line per time kind (queue,
        /// setup, run, stock) whose planned time is above zero. Lines are written from the matrix
        /// row where the pick started and shift down one place per line added. Example: a pick at
        /// row 3 with setup 2 and run 5, others 0, fills lines at indexes 2 and 3, and the next
        /// picked row starts at index 4.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Other forms also raise this event, so anything not from the time recording form is
            // left alone.
            if ("DORBEFEN_OperTimeRec" != evargs.MasterFormTypeEx)
                return;

            var Application = ConnectionHolder.Application;
            var form = Application.Forms.Item(FormUID);
            try
            {
                // Freezing stops the form from redrawing for each line written; the finally block
                // unfreezes it even if a cast or lookup throws.
                form.Freeze(true);

                IOperationTimeRecording operationTimeRecording =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);

                // The document starts from what is on the form now, so lines the user already has
                // are kept and new lines are written after them.
                operationTimeRecording.LoadFromForm(form);

                // Counts lines added so far across all picked rows, so each new line lands below
                // the one before it.
                int rowOffset = 0;
                foreach (KeyValuePair<int, Dictionary<string, object>> pair in evargs.Values)
                {
                    // The line numbers returned here decide which existing lines count as
                    // belonging to the same operation.
                    List<int> lineNums = GetLineNumsForOperationInt(pair.Value["DocEntry"].ToString(),
                        pair.Value["U_LineNum"].ToString());

                    // The status of the first existing line for the same base document and one of
                    // those line numbers is copied onto every new line for this pick; with no such
                    // line the status stays empty.
                    IOperationTimeRecordingLines firstLines =
                        operationTimeRecording.Lines.FirstOrDefault(p => p.U_BaseEntry == (int)pair.Value["DocEntry"] && lineNums.Contains(p.U_BaseLineNum));

                    var status = string.Empty;
                    if (firstLines != null)
                    {
                        status = firstLines.OperationStatus;
                    }

                    // Start and end times for each time kind of this operation row; a kind with no
                    // entry in the dictionary throws KeyNotFoundException when its line is
                    // written.
                    Dictionary<RecordingTimeType, Tuple<DateTime, DateTime>> times =
                        UpdateTimesForOperationRow((int)pair.Value["DocEntry"], (int)pair.Value["U_LineNum"]);

                    // Set once any time kind gets a line, so the fallback at the fourth pass is
                    // only used when all four planned times are zero.
                    bool dontAddStockTime = false;
                    // Passes 0 to 3 map to queue, setup, run and stock, each with its own planned
                    // time field and total in seconds.
                    for (int i = 0; i < 4; i++)
                    {
                        string timeField = string.Empty;
                        RecordingTimeType timeType = RecordingTimeType.Setup;
                        TimeSpan effort = TimeSpan.Zero;
                        switch (i)
                        {
                            case 0:
                                timeField = "U_QueueTime";
                                timeType = RecordingTimeType.Queue;
                                // The totals are read as boxed ints, so the selector data must
                                // hold exactly int values here or the cast throws.
                                effort = TimeSpan.FromSeconds((int)pair.Value["U_QueueTotal"]);
                                break;
                            case 1:
                                timeField = "U_SetupTime";
                                effort = TimeSpan.FromSeconds((int)pair.Value["U_SetupTotal"]);
                                timeType = RecordingTimeType.Setup;
                                break;
                            case 2:
                                timeField = "U_RunTime";
                                effort = TimeSpan.FromSeconds((int)pair.Value["U_RunTotal"]);
                                timeType = RecordingTimeType.Run;
                                break;
                            case 3:
                                effort = TimeSpan.FromSeconds((int)pair.Value["U_StockTotal"]);
                                timeField = "U_StockTime";
                                timeType = RecordingTimeType.Stock;
                                break;
                        }

                        // Planned times are unboxed as double; a zero or negative value means no
                        // line for that time kind.
                        if ((double)pair.Value[timeField] > 0)
                        {
                            // Row is the one-based matrix row of the pick, so subtracting one
                            // gives the zero-based line index before the offset is added.
                            operationTimeRecording.Lines.SetCurrentLine(evargs.Row - 1 + rowOffset);
                            operationTimeRecording.Lines.U_BaseDocNum = pair.Value["DocNum"].ToString();
                            operationTimeRecording.Lines.U_BaseEntry = (int)pair.Value["DocEntry"];
                            operationTimeRecording.Lines.U_BaseLineNum = (int)pair.Value["U_LineNum"];
                            operationTimeRecording.Lines.U_OprCode = (string)pair.Value["U_OprCode"];
                            operationTimeRecording.Lines.U_RscCode = (string)pair.Value["U_RscCode"];
                            operationTimeRecording.Lines.U_TimeType = timeType;
                            // Only run lines take the resource count from the operation row;
                            // queue, setup and stock lines are recorded against one resource.
                            if (timeType == RecordingTimeType.Run)
                            {
                                operationTimeRecording.Lines.U_NrOfResources = (int)pair.Value["U_NrOfResources"];
                            }
                            else
                            {
                                operationTimeRecording.Lines.U_NrOfResources = 1;
                            }

                            operationTimeRecording.Lines.OperationStatus = status;
                            operationTimeRecording.Lines.U_StartDate = times[timeType].Item1;
                            operationTimeRecording.Lines.U_StartTime = times[timeType].Item1;
                            ((OperationTimeRecordingLines)operationTimeRecording.Lines).U_Effort = effort;
                            operationTimeRecording.Lines.U_EndDate = times[timeType].Item2;
                            operationTimeRecording.Lines.U_EndTime = times[timeType].Item2;
                            operationTimeRecording.Lines.U_Project = (string)pair.Value["U_Project"];
                            operationTimeRecording.Lines.U_OcrCode = (string)pair.Value["U_OcrCode"];
                            operationTimeRecording.Lines.U_OcrCode2 = (string)pair.Value["U_OcrCode2"];
                            operationTimeRecording.Lines.U_OcrCode3 = (string)pair.Value["U_OcrCode3"];
                            operationTimeRecording.Lines.U_OcrCode4 = (string)pair.Value["U_OcrCode4"];
                            operationTimeRecording.Lines.U_OcrCode5 = (string)pair.Value["U_OcrCode5"];
                            // Called after start, end and effort are set, so it works on this
                            // line's filled values.
                            operationTimeRecording.Lines.CalculateDuration();
                            operationTimeRecording.Lines.U_ReceiptedQty = (double)pair.Value["U_Qty"];
                            operationTimeRecording.Lines.U_RelatedType = "-1";
                            // Adds the line and moves the offset on, so the next time kind or
                            // picked row writes to the following index.
                            operationTimeRecording.Lines.Add();
                            rowOffset++;
                            dontAddStockTime = true;
                        }
                        else if (!dontAddStockTime && i == 3)
                        {
                            operationTimeRecording.Lines.SetCurrentLine(evargs.Row - 1 + rowOffset);
                            operationTimeRecording.Lines.U_BaseDocNum = pair.Value["DocNum"].ToString();
                            operationTimeRecording.Lines.U_BaseEntry = (int)pair.Value["DocEntry"];
                            operationTimeRecording.Lines.U_BaseLineNum = (int)pair.Value["U_LineNum"];
                            operationTimeRecording.Lines.U_OprCode = (string)pair.Value["U_OprCode"];
                            operationTimeRecording.Lines.U_RscCode = (string)pair.Value["U_RscCode"];
                            // The time kind is forced to run here, so the check below always takes
                            // the resource count from the picked row.
                            timeType = RecordingTimeType.Run;
                            effort = TimeSpan.FromSeconds((int)pair.Value["U_RunTotal"]);
                            operationTimeRecording.Lines.U_TimeType = timeType;
                            if (timeType == RecordingTimeType.Run)
                            {
                                operationTimeRecording.Lines.U_NrOfResources = (int)pair.Value["U_NrOfResources"];
                            }
                            else
                            {
                                operationTimeRecording.Lines.U_NrOfResources = 1;
                            }

                            operationTimeRecording.Lines.OperationStatus = status;
                            operationTimeRecording.Lines.U_StartDate = times[timeType].Item1;
                            operationTimeRecording.Lines.U_StartTime = times[timeType].Item1;
                            ((OperationTimeRecordingLines)operationTimeRecording.Lines).U_Effort = effort;
                            operationTimeRecording.Lines.U_EndDate = times[timeType].Item2;
                            operationTimeRecording.Lines.U_EndTime = times[timeType].Item2;
                            operationTimeRecording.Lines.U_Project = (string)pair.Value["U_Project"];
                            operationTimeRecording.Lines.U_OcrCode = (string)pair.Value["U_OcrCode"];
                            operationTimeRecording.Lines.U_OcrCode2 = (string)pair.Value["U_OcrCode2"];
                            operationTimeRecording.Lines.U_OcrCode3 = (string)pair.Value["U_OcrCode3"];
                            operationTimeRecording.Lines.U_OcrCode4 = (string)pair.Value["U_OcrCode4"];
                            operationTimeRecording.Lines.U_OcrCode5 = (string)pair.Value["U_OcrCode5"];
                            operationTimeRecording.Lines.CalculateDuration();
                            operationTimeRecording.Lines.U_ReceiptedQty = (double)pair.Value["U_Qty"];
                            operationTimeRecording.Lines.U_RelatedType = "-1";
                            operationTimeRecording.Lines.Add();
                            rowOffset++;
                        }
                    }
                }

                (operationTimeRecording as OperationTimeRecording)
                    .UpdateJournalReferences();

                operationTimeRecording.LoadToForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Fills the static DataSelectorForm settings before opening it, so every property must be
        /// set before OpenForm. The list id picks which row set is shown; an id not in the switch
        /// keeps whatever data table was set last, but only the five ids routed from
        /// OnChooseFromListBefore reach this method.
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
            }

            // The same title, visible columns and captions are used whichever row set was chosen.
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ListOfResources");
            DataSelectorForm.InfoMessage = "";
            // Only the first six grid columns are shown; the rest stay in the data for use after
            // selection but are hidden.
            DataSelectorForm.GridVisibles = new bool[]
            {
                true,
                true,
                true,
                true,
                true,
                true,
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
                false,
                false,
                false
            };
            // The first six captions are translated and match the visible columns; DocEntry and
            // LineNum name hidden columns.
            DataSelectorForm.GridCaptions = new string[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_DOCNUMCOLUMN"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprCode"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprName"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_OprSequence"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscCode"),
                Translation.GetTranslatedMessage("DORBEFEN_OTRCFL_RscName"),
                "DocEntry", "LineNum"
            };
            DataSelectorForm.AllowCollapsed = false;
            DataSelectorForm.OpenForm("CFL1", itemEvent, true);
        }

        /// <summary>
        /// Swaps standard choose-from-list windows for custom ones by cancelling the event after
        /// opening a replacement.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            switch (cflEvent.ChooseFromListUID)
            {
                case "DORBEFEN_OprCode":
                case "DORBEFEN_OprCode1":
                case "DORBEFEN_OprCode1.1":
                case "DORBEFEN_OprCode2":
                case "DORBEFEN_OprCode2.1":
                    OpenCustomCFL(FormUID, ref itemEvent, cflEvent.ChooseFromListUID);
                    // Cancelling the event stops the standard list from opening over the custom
                    // selector.
                    SetBubbleEvent(false);
                    break;

                case "CFLOcrCodeI":
                    // The rule form opens only when UseMultiDimensions returns 0; on any other
                    // value no SetBubbleEvent call is made, so the event is not cancelled here.
                    if (DistributionRules.UseMultiDimensions() == 0)
                    {
                        OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                        SetBubbleEvent(false, string.Empty);
                    }
                    else
                    {
                        DistributionRules.UseMultiDimensions();
                    }

                    break;
            }
        }

        /// <summary>
        /// Applies distribution rule codes to a matrix line, or opens the rule selection form when
        /// that cannot be done. Codes typed into the matrix are tried first, and only on the
        /// "lines" matrix; the form opens when no codes were typed or none matched.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = this.application.Forms.Item(ParentForm);
            string insertedOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            bool matchingOcrCodeExists = false;

            // Direct apply is limited to the "lines" matrix because that is the item id passed to
            // the write-back call.
            if (!string.IsNullOrEmpty(insertedOcrCodes) && itemEvent.ItemUID.Equals("lines"))
            {
                matchingOcrCodeExists = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.OperationTimeRecording,
                    "lines", itemEvent.Row, oForm, insertedOcrCodes);
            }

            if (string.IsNullOrEmpty(insertedOcrCodes) || !matchingOcrCodeExists)
            {
                // The loaded form is fetched as the active form, so LoadForm must leave the new
                // rule form in front.
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                SAPbouiCOM.Form selectDistributionRuleForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    selectDistributionRuleForm.Freeze(true);
                    // Parent form id, row and object type are stored on the rule form, so the rule
                    // form can later find the document line it serves.
                    selectDistributionRuleForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                    selectDistributionRuleForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    List<string> dimensions = new List<string>();
                    IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationTimeRecording);
                    // The document is rebuilt from the parent form to read the current dimension
                    // codes of the chosen line.
                    operationTimeRecording.LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));

                    selectDistributionRuleForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx =
                      Objects.OperationTimeRecording.ToString();
                    // The event row is one-based while lines are zero-based, so row 4 reads line
                    // index 3.
                    operationTimeRecording.Lines.SetCurrentLine(row - 1);
                    // The five dimension codes are passed in order one to five, so the rule form
                    // can preselect the current values by position.
                    dimensions.Add(operationTimeRecording.Lines.U_OcrCode);
                    dimensions.Add(operationTimeRecording.Lines.U_OcrCode2);
                    dimensions.Add(operationTimeRecording.Lines.U_OcrCode3);
                    dimensions.Add(operationTimeRecording.Lines.U_OcrCode4);
                    dimensions.Add(operationTimeRecording.Lines.U_OcrCode5);
                    SelectDistributionRuleEventHandler.LoadDistributionRules(selectDistributionRuleForm, dimensions.ToArray());
                }
                finally
                {
                    selectDistributionRuleForm.Freeze(false);
                    // The event is cancelled in the finally block, so the standard list stays
                    // closed even if loading the rules fails.
                    this.SetBubbleEvent(false, string.Empty);
                }
            }
        }
    }
}
