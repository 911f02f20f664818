/*
 * Handles events for an operation-time-recording adjustment form. When a data selector returns
 * rows of type "DORBEFEN_ATR", it loads the first chosen document and checks its filled lines. If
 * none of them has fewer than one resource, it builds a new adjustment on the current form from
 * that document; otherwise it shows an error. Before clicks, it brings a registered child form to
 * the front, and it cancels copy-from and copy-to clicks on closed documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        [Log("extreeme")]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // A null or empty selection returns at once, so the selector form and holder are not
            // disposed on that path.
            if (evargs != null && evargs.Values != null && evargs.Values.Count > 0)
            {
                try
                {
                    if (evargs.Type == "DORBEFEN_ATR")
                    {
                        // Only the first selected row is used; its "DocEntry" identifies the
                        // document to inspect.
                        IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment) as IOperationTimeRecordingAdjustment;
                        var toCopyFromRow = evargs.Values.First();
                        doc.GetByKey(toCopyFromRow.Value["DocEntry"].ToString());

                        // Counts filled lines with U_NrOfResources below 1. A single filled line
                        // with 0 resources blocks the copy and shows the error instead.
                        int nrOfZerosLines = doc.Lines.Where(l => ((l as OperationTimeRecordingAdjustmentLines).IsRowFilled() == true && l.U_NrOfResources < 1)).Count();
                        if (nrOfZerosLines == 0)
                        {
                            String childFormId = FormUID;
                            toCopyFromRow = evargs.Values.First();
                            FillFormBaseOnTimeCorrections(childFormId, (int)toCopyFromRow.Value["DocEntry"]);
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                }
                finally
                {
                    // Runs for any non-empty selection, including a non-matching type or a thrown
                    // exception, so the selector is always released after use.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        private void FillFormBaseOnTimeCorrections(string formUID, int baseDocEntry)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.Item(formUID);
                // Freezing suppresses redraw while the form is rebuilt; it is unfrozen in the
                // finally block.
                form.Freeze(true);
                IOperationTimeRecordingAdjustment doc = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.OperationTimeRecordingAdjustment);
                ((UIUDOBean)doc).LoadFromForm(form);
                doc.CreateAdjustmentFromOperationTimeRecordingsAdjustment(baseDocEntry);
                if (doc.Lines.Any(l => (l as OperationTimeRecordingAdjustmentLines).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Collects distinct manufacturing order numbers, compared case-insensitively,
                    // for lines whose status matches the translated finished status.
                    List<string> docNums = new List<string>();
                    foreach (var finishedLine in doc.Lines
                        .Where(l => (l as OperationTimeRecordingAdjustmentLines).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        if (!docNums.Any(d => d.Equals(finishedLine.U_MORDocNum, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            docNums.Add(finishedLine.U_MORDocNum);
                        }
                        var messageToDisplay = string.Join(", ", docNums.ToArray());
                        // Set on each loop pass, so the last call shows the full list. For lines
                        // with orders 100, 100 and 101, the bar ends with "100, 101".
                        ConnectionHolder.Application.StatusBar.SetText(string.Format(Translation.GetTranslatedMessage("DORBEFEN_ManOrdersInFinStatusWrng"), messageToDisplay), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                    }
                }
                ((UIUDOBean)doc).LoadToForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log("extreeme")]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            form = itemEvent.CurrentForm;
            // A non-empty "ChildFrmID" holds the UID of a child form. Clicking here focuses that
            // form and cancels the click.
            string childFormID = form.DataSources.UserDataSources.Item("ChildFrmID").Value;
            if (!String.IsNullOrEmpty(childFormID))
            {
                try
                {
                    form = ConnectionHolder.Application.Forms.Item(childFormID);
                    form.Select();
                    SetBubbleEvent(false);
                }
                catch
                {
                    // Forms.Item throws when the child form no longer exists, so the stale ID is
                    // cleared and later clicks go through.
                    form.DataSources.UserDataSources.Item("ChildFrmID").Value = "";
                }
            }
            if (itemEvent.ItemUID == "CpyFrom")
            {
                form = itemEvent.CurrentForm;
                // A header with U_Closed set to "Y" cancels Copy From, so a closed document cannot
                // be filled.
                if (form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_Closed", 0).Trim() == "Y") { SetBubbleEvent(false); }
            }
            else if (itemEvent.ItemUID == "CpyTo")
            {
                form = itemEvent.CurrentForm;
                // The same closed check cancels Copy To.
                if (form.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_Closed", 0).Trim() == "Y") { SetBubbleEvent(false); }
            }
        }
    }
}
