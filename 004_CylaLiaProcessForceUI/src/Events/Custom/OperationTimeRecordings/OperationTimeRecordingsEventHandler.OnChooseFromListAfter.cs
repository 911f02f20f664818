/*
 * Handles the close of a choose-from-list on the operation time recording form by copying the
 * chosen code into one line of the document. The document is first loaded from the form, one line
 * field is set according to which list was used, and the whole document is then written back to
 * the form. The form stays frozen for the whole update. Nested finally blocks release the
 * selected-objects table, then the event object, then the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    internal partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is taken before the try so that the outer finally can unfreeze and release
            // it on every path.
            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);

                var sbObj = itemEvent.CFL_Event;
                try
                {
                    // Returning here still runs each enclosing finally, so the form is unfrozen.
                    if (sbObj == null) return;
                    var dt = sbObj.SelectedObjects;
                    try
                    {
                        if (dt == null) return;
                        // The document is filled from the form first, so fields this handler does
                        // not touch go back unchanged when LoadToForm runs.
                        var operationTimeRecording = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                        operationTimeRecording.LoadFromForm(form);

                        // This is a separate if, not part of the else-if chain below; the list IDs
                        // all differ, so at most one branch runs.
                        if (sbObj.ChooseFromListUID == "CFL_Acc_Code" || sbObj.ChooseFromListUID == "CFL_Acc_Code2")
                        {
                            operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                            operationTimeRecording.Lines.U_AcctCode = dt.GetValue("AcctCode", 0).ToString();
                        }
                        if (sbObj.ChooseFromListUID == "CFL_Project")
                        {
                            operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                            operationTimeRecording.Lines.U_Project = dt.GetValue("PrjCode", 0).ToString();
                        }
                        else if (sbObj.ChooseFromListUID == "CFL_Dim1")
                        {
                            operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                            // All five dimension lists read the same OcrCode column and differ
                            // only in the line field they fill.
                            operationTimeRecording.Lines.U_OcrCode = dt.GetValue("OcrCode", 0).ToString();
                        }
                        else if (sbObj.ChooseFromListUID == "CFL_Dim2")
                        {
                            operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                            operationTimeRecording.Lines.U_OcrCode2 = dt.GetValue("OcrCode", 0).ToString();
                        }
                        else if (sbObj.ChooseFromListUID == "CFL_Dim3")
                        {
                            operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                            operationTimeRecording.Lines.U_OcrCode3 = dt.GetValue("OcrCode", 0).ToString();
                        }
                        else if (sbObj.ChooseFromListUID == "CFL_Dim4")
                        {
                            operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                            operationTimeRecording.Lines.U_OcrCode4 = dt.GetValue("OcrCode", 0).ToString();
                        }
                        else if (sbObj.ChooseFromListUID == "CFL_Dim5")
                        {
                            operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                            operationTimeRecording.Lines.U_OcrCode5 = dt.GetValue("OcrCode", 0).ToString();
                        }

                        operationTimeRecording.LoadToForm(form);
                    }
                    finally
                    {
                        // The inner finally releases the table before the outer one releases the
                        // event object.
                        Memory.ReleaseComObject(dt);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(sbObj);
                }
            }
            catch (UDOException e)
            {
                // Only UDOException is reported on the status bar; any other exception propagates
                // after the finally runs.
                ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
