/*
 * Handles item events on the operation time recording form. The add button saves the form's
 * contents as a document. Selections in two controls either start a copy to another document or
 * spread an operation status change across related lines. After a successful add, the form is
 * refilled for the next entry with the default series. On failure, only a transaction opened
 * during the attempt is rolled back, and the error goes to the status bar. The add and the status
 * spread both freeze the form and unfreeze it in a finally block.
 */
using CylaLia.Core.Connection;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

using CylaLia.Core.Translations;

using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;

using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings;

using SAPbouiCOM;

using System;

using System.Collections.Generic;

using System.Linq;



namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings

{

    [PostSharp.Patterns.Diagnostics.ExtremeLogging]

    [EnableEvent("DORBEFEN_OperTimeRec")]

    internal partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent

    {

        /// <summary>
        /// Only a press of the item with UID "1" while the form is in add mode is handled here.
        /// Other presses pass through untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)

        {

            Form form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "1" &

            form.Mode == BoFormMode.fm_ADD_MODE)

            {

                // Records whether a transaction was already open, so the catch block rolls back
                // only one started during this add and leaves an outer transaction alone.
                bool m_inTransaction = ConnectionHolder.InTransaction();

                Form currForm = itemEvent.CurrentForm;

                try

                {

                    currForm.Freeze(true);

                    var doc = Factory.UdoFactoryClass.CreateDocument(

                        string.Empty, ObjectTypes.DORBEFEN_TReq_LinesModel) as IOperationTimeRecording;

                    doc.LoadFromForm(currForm);



                    // Add returns 0 on success. Any other code is turned into an exception
                    // carrying the document's error text, so every failure shares the catch path.
                    if (doc.Add() == 0)

                    {

                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar

                            .SetText("Operation completed successfully.",

                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);

                        currForm.Mode = BoFormMode.fm_ADD_MODE;



                        // A fresh document is created for the next entry, since the previous one
                        // now holds the added data.
                        doc = Factory.UdoFactoryClass.CreateDocument(

                        string.Empty, ObjectTypes.DORBEFEN_TReq_LinesModel) as IOperationTimeRecording;



                        // The default series is written into row 0 of the header data source
                        // before the load round trip, so the reloaded form keeps that series.
                        int seriesNum = OperationTimeRecordingsForm.GetDefaultSeries();

                        currForm.DataSources.DBDataSources.Item("@DORBEFEN_OOTR")

                       .SetValue("Series", 0, seriesNum.ToString());



                        (doc as UDOBean).LoadFromForm(currForm);

                        (doc as UDOBean).LoadToForm(currForm);



                        // The bubble flag is set to false on both success and failure, so the
                        // standard add processing of the press does not follow this handler's own
                        // Add.
                        SetBubbleEvent(false);

                    }

                    else

                    {

                        throw new Exception(doc.ErrorDescription);

                    }

                }

                catch (Exception ex)

                {

                    // For example, if no transaction was open at entry but Add left one open, it
                    // is rolled back. If one was open at entry, it is left for its owner.
                    if (!m_inTransaction & ConnectionHolder.InTransaction())

                    {

                        ConnectionHolder.EndTransaction("", SAPbobsCOM.BoWfTransOpt.wf_RollBack);

                    }

                    SetBubbleEvent(false);

                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar

                        .SetText(ex.Message,

                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                }

                finally

                {

                    // Unfreezes the form on every path, including after an error.
                    currForm.Freeze(false);

                }



            }

        }



        /// <summary>
        /// Limits this handler to events from forms whose type is DORBEFEN_OperTimeRec.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)

        {

            return itemEvent.FormTypeEx.Equals("DORBEFEN_OperTimeRec");

        }



        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)

        {



            if (itemEvent.ItemChanged && itemEvent.ItemUID == "CpyTo")

            {

                Form form = itemEvent.CurrentForm;

                ButtonCombo buttonCombo = (ButtonCombo)form.Items.Item(itemEvent.ItemUID).Specific;

                // The choice is read before ReloadCopyToButton runs, so the branch below uses what
                // the user picked whatever the reload does to the combo.
                string selectedValue = buttonCombo.Selected.Value.Trim();

                EditText editText = (EditText)form.Items.Item("HidCFLBtn").Specific;

                ReloadCopyToButton(buttonCombo);



                if (selectedValue == "TOADT")

                {



                    var doc = Factory.UdoFactoryClass.CreateDocument(

                        string.Empty, ObjectTypes.DORBEFEN_TReq_LinesModel) as IOperationTimeRecording;

                    doc.LoadFromForm(form);



                    // The copy runs only if no filled row has fewer than one resource. A filled
                    // row with 0 resources blocks it, while unfilled rows are ignored. Both
                    // branches return, so the status block below is skipped.
                    if (doc.Lines.Where(l => (l as OperationTimeRecordingLines).IsRowFilled() && l.U_NrOfResources < 1).Count() == 0)

                    {

                        CopyToAdtUDO(form);

                        return;

                    }

                    else

                    {



                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar

                                .SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"),

                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

                        return;

                    }

                }

            }



            // Matrix rows are 1-based, so the check on Row excludes row 0.
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "lines" && itemEvent.ColUID == "oprstat" && itemEvent.Row > 0)

            {

                Form form = itemEvent.CurrentForm;

                DBDataSource linesDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");

                UserDataSource statusUDS = form.DataSources.UserDataSources.Item("OprStatus");

                Matrix matrix = (Matrix)form.Items.Item(itemEvent.ItemUID).Specific;



                try

                {

                    form.Freeze(true);

                    // Pointing the offset at the changed row (matrix row 3 gives offset 2) lets
                    // GetLineData copy that row's values into the data sources, where the new
                    // status is read.
                    linesDataSource.Offset = itemEvent.Row - 1;

                    matrix.GetLineData(itemEvent.Row);

                    string opStatus = statusUDS.Value.Trim();

                    linesDataSource.Offset = 0;



                    string baseEntry = linesDataSource.GetValue("U_BaseEntry", itemEvent.Row - 1).Trim();

                    string baseLineNum = linesDataSource.GetValue("U_BaseLineNum", itemEvent.Row - 1).Trim();



                    List<string> linenums = GetLineNumsForOperation(baseEntry, baseLineNum);



                    // Every other row with the same base entry and a base line number in the
                    // returned list gets the same status.
                    for (int i = 0; i < linesDataSource.Size; i++)

                    {



                        if (i != itemEvent.Row - 1)

                        {

                            string rowBaseEntry = linesDataSource.GetValue("U_BaseEntry", i).Trim();

                            string rowBaseLineNum = linesDataSource.GetValue("U_BaseLineNum", i).Trim();



                            if (rowBaseEntry == baseEntry && linenums.Contains(rowBaseLineNum))

                            {



                                // Each match is written back by setting the status and pushing
                                // data source row i into matrix row i + 1.
                                linesDataSource.Offset = i;

                                statusUDS.Value = opStatus;

                                matrix.SetLineData(i + 1);

                            }

                        }

                    }

                }

                finally

                {

                    // The offset is reset to 0 even if an exception escapes, since this block has
                    // no catch.
                    linesDataSource.Offset = 0;

                    form.Freeze(false);

                }

            }

        }

    }

}
