/*
 * Handles the end of a choose-from-list on the time recording adjustment form. The form's current
 * data is read into an adjustment document, the chosen value is applied to it, and the document is
 * written back to the form. The form stays frozen meanwhile. Picking a time recording builds
 * adjustment lines from it, but only if none of its filled lines has fewer than one resource; it
 * warns when lines belong to finished manufacturing orders. The other lists copy one chosen code
 * into the grid row that raised the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.ProcessForce.API;
using CylaLia.Core.Logging;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// Bound to the form type named in the attribute, so only that form's item events reach this
    /// handler.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            
            // Nothing was selected, so it returns before the form is frozen or read and the form
            // is left as it was.
            if (oCFLEvento.SelectedObjects == null)
                return;
            var currentForm =  itemEvent.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // A new adjustment document is filled from the form's current state first, so
                // every branch below edits that state rather than a blank document before it is
                // written back.
                ProcessForce.API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment adjustment = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTRA);
                ((ProcessForce.API.Core.UIUDOBean)adjustment).LoadFromForm(currentForm);

                switch (oCFLEvento.ChooseFromListUID)
                {
                    case "DORBEFEN_OTR":
                        // The chosen recording's DocEntry is read as an integer and passed to
                        // GetByKey as a string key.
                        string key = Convert.ToInt32(oCFLEvento.SelectedObjects.GetValue("DocEntry", 0)).ToString();
                        ProcessForce.API.Documents.OperationTimeRecording.IOperationTimeRecording adjustmentBean = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OTR);
                        adjustmentBean.GetByKey(key);
                        // Counts filled lines with fewer than one resource; zero such lines is
                        // required before the adjustment is built.
                        if (adjustmentBean.Lines.Where((l) => ((ProcessForce.API.Documents.OperationTimeRecording.OperationTimeRecordingLines) l).IsRowFilled() && l.U_NrOfResources <1).Count() == 0)
                        {
                            adjustment.CreateAdjustmentFromOperationTimeRecordings(Convert.ToInt32(oCFLEvento.SelectedObjects.GetValue("DocEntry", 0)));
                            // With no line in the finished status, there is nothing to warn about
                            // and the new lines go straight to the form.
                            if (!adjustment.Lines.Any((l) => ((ProcessForce.API.Documents.OperationTimeRecordingAdjustment.OperationTimeRecordingAdjustmentLines) l).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase)))
                                break;
                            List<string> finishedDocumentsNum = new List<string>();
                            // Collects each distinct order number among finished lines, comparing
                            // without case, so an order with several lines is listed once.
                            foreach (var finishedLine in adjustment.Lines.Where((l) => ((ProcessForce.API.Documents.OperationTimeRecordingAdjustment.OperationTimeRecordingAdjustmentLines) l).ManOrderStatus.Equals(Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI"), StringComparison.InvariantCultureIgnoreCase)))
                            {
                                if (!finishedDocumentsNum.Any((d) => d.Equals(finishedLine.U_MORDocNum, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    finishedDocumentsNum.Add(finishedLine.U_MORDocNum);
                                }
                                // The status text is replaced on every pass, so the text left
                                // after the loop names every collected order number.
                                string message = String.Join(", ", finishedDocumentsNum.ToArray());
                                ConnectionHolder.Application.StatusBar.SetText(String.Format(Translation.GetTranslatedMessage("DORBEFEN_ManOrdersInFinStatusWrng"), message), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                            }
                            break;
                        }
                        // Reached only when a filled line has fewer than one resource. No lines
                        // are created, yet the document read from the form is still written back.
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_TimeRecordingNrOfRscMustBePositive"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        break;
                    // Both lists fill the same account field on the current row.
                    case "CFL_Acc_Code":
                    case "CFL_Acc_Code2":
                        adjustment.Lines.SetCurrentLine(itemEvent.Row -1);
                        adjustment.Lines.U_AcctCode = oCFLEvento.SelectedObjects.GetValue("AcctCode", 0).ToString().Trim();
                        break;
                    case "CFL_Project":
                        adjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        adjustment.Lines.U_Project = oCFLEvento.SelectedObjects.GetValue("PrjCode", 0).ToString().Trim();
                        break;
                    // Dimension lists 1 to 5 each read the OcrCode column and store it in the
                    // matching OcrCode field of the row.
                    case "CFL_Dim1":
                        adjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        adjustment.Lines.U_OcrCode = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0).ToString().Trim();
                        break;
                    case "CFL_Dim2":
                        adjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        adjustment.Lines.U_OcrCode2 = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0).ToString().Trim();
                        break;
                    case "CFL_Dim3":
                        adjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        adjustment.Lines.U_OcrCode3 = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0).ToString().Trim();
                        break;
                    case "CFL_Dim4":
                        adjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        adjustment.Lines.U_OcrCode4 = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0).ToString().Trim();
                        break;
                    case "CFL_Dim5":
                        adjustment.Lines.SetCurrentLine(itemEvent.Row - 1);
                        adjustment.Lines.U_OcrCode5 = oCFLEvento.SelectedObjects.GetValue("OcrCode", 0).ToString().Trim();
                        break;
                }

                ((ProcessForce.API.Core.UIUDOBean)adjustment).LoadToForm(currentForm);
            }
            finally
            {
                // Runs even when a step above throws, so the form is never left frozen.
                currentForm.Freeze(false);
            }
        }
    }
}
