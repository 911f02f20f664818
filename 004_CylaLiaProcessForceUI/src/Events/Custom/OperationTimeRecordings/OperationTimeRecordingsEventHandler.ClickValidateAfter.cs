/*
 * Handles validate and click events on an operation time recording form. Each handled case builds
 * a document object from the form with LoadFromForm, then optionally changes or recalculates the
 * current line, then writes the result back with LoadToForm. The form stays frozen during this
 * round trip so it is redrawn once. Validate covers a changed date box, changed matrix cells in
 * the columns held in colstovalidate, and a cleared distribution rule cell. Click covers the task
 * column.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ActivitiesAndTasks;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.Pool;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Custom.SelectFromInventory;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using System;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Extensions.SystemObjects;
using CylaLia.BaseLayer.Annotations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter([NotNull]string FormUID, [CanBeNull]ref PItemEvent itemEvent)
        {
            // ItemChanged keeps this branch from running when the field lost focus but was not
            // edited. Nothing changes between the load and the write back, so whatever the
            // document derives on load ends up on the form.
            if (itemEvent.ItemUID == "porDatBox" && itemEvent.ItemChanged)
            {
                Form activeForm = itemEvent.CurrentForm;

                try
                {
                    activeForm.Freeze(true);
                    // The `as` cast gives null if the created object is of another type, so the
                    // next call would throw and the catch would report it on the status bar.
                    IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                    operationTimeRecording.LoadFromForm(activeForm);
                    operationTimeRecording.LoadToForm(activeForm);

                }
                catch (Exception ex)
                {
                    application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen after a failed
                    // load.
                    activeForm.Freeze(false);
                }
            }

            if (colstovalidate.Contains(itemEvent.ColUID) && itemEvent.ItemChanged)
            {
                Form form = itemEvent.CurrentForm;
                DataSources dataSources = form.DataSources;
                UserDataSources uDs = dataSources.UserDataSources;
                UserDataSource resCalendarBaseOnTimeUDS = uDs.Item("rscUDS");
                UserDataSource blockCalcUDS = uDs.Item("blcRcUDS");

                try
                {
                    form.Freeze(true);
                    IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                    operationTimeRecording.LoadFromForm(form);
                    operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);

                    if (itemEvent.ColUID == "U_NetQty")
                    {
                        var netQty = operationTimeRecording.Lines.U_NetQty;
                        // The increment and restore leave the value as entered, for example 5 goes
                        // to 6 and back to 5. The property is still assigned twice through its
                        // setter rather than not at all.
                        operationTimeRecording.Lines.U_NetQty++;
                        operationTimeRecording.Lines.U_NetQty = netQty;
                    }
                    else if (itemEvent.ColUID == "recqccol")
                    {
                        var recQty = operationTimeRecording.Lines.U_ReceiptedQty;
                        operationTimeRecording.Lines.U_ReceiptedQty++;
                        operationTimeRecording.Lines.U_ReceiptedQty = recQty;
                    }
                    else
                    {
                        // Only "Y", in any letter case, blocks quantity recalculation. Any other
                        // value, empty included, leaves it enabled.
                        operationTimeRecording.Lines.IsBlockRecalculateQty = blockCalcUDS.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase);

                        // The same flag test picks between a duration calculated from the resource
                        // calendar and a plain calculation.
                        if (resCalendarBaseOnTimeUDS.Value.Equals("Y", StringComparison.InvariantCultureIgnoreCase))
                        {
                            operationTimeRecording.Lines.CalculateDurationBaseOnResourceCalendar();
                        }
                        else
                        {
                            operationTimeRecording.Lines.CalculateDuration();
                        }
                    }

                    operationTimeRecording.LoadToForm(form);
                }
                catch (Exception ex)
                {
                    application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Only the data source objects taken above are released. The form itself is
                    // not released here.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(blockCalcUDS, resCalendarBaseOnTimeUDS, uDs, dataSources);
                    form.Freeze(false);
                }
            }

            if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("lines") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                Matrix linesMatrix = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Matrix);

                // The helper runs only when the distribution rule cell has been cleared. It clears
                // the matching codes for that row.
                if (string.IsNullOrEmpty((linesMatrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value))
                {
                    var f = application.Forms.Item(itemEvent.FormUID);
                    SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.otOperationTimeRecording, "lines", itemEvent.Row, f);
                }
            }
        }

        public override void OnClickAfter([NotNull]string FormUID, [CanBeNull]ref PItemEvent itemEvent)
        {
            // There is no catch here, so an exception reaches the caller after the finally block
            // unfreezes the form.
            if (itemEvent.ItemUID == "lines" && itemEvent.ColUID == "U_CTask")
            {
                itemEvent.CurrentForm.Freeze(true);

                try
                {
                    IOperationTimeRecording operationTimeRecording = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOperationTimeRecording) as IOperationTimeRecording;
                    operationTimeRecording.LoadFromForm(itemEvent.CurrentForm);

                    operationTimeRecording.Lines.SetCurrentLine(itemEvent.Row - 1);
                    (operationTimeRecording.Lines as OperationTimeRecordingLines).CheckClosed();
                    operationTimeRecording.LoadToForm(itemEvent.CurrentForm);
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// The time is read as an HHMM number. For example, 1430 adds 14 hours and 30 minutes,
        /// while 45 adds 45 minutes.
        /// </summary>
        private DateTime GetDate(DateTime date, int time)
        {
            if (time < 100)
            {
                return date.AddMinutes(time);
            }
            else
            {
                int hours = (int)Math.Floor((double)(time / 100));
                // The remainder can reach 99, so 175 gives 1 hour plus 75 minutes, which is 2
                // hours and 15 minutes.
                int mins = time % 100;
                return date.AddHours(hours).AddMinutes(mins);
            }
        }

    }
}
