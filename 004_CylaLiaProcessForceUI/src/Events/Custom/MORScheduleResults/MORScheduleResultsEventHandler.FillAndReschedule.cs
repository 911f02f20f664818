/*
 * Fills one grid column with a single value and reschedules manufacturing order schedule results
 * on an SAP Business One form. FillColumnRows checks the active form's type and freezes it, then
 * hands the grid's data table to FastChechAll. FastChechAll rewrites the column's cells in the
 * table's XML and loads the XML back. The first Reschedule overload locks the form's controls and
 * runs an animated progress bar on a background task while the form's stored model is loaded,
 * rescheduled and written back. The second overload steps a five-position bar through the same
 * model calls.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Scheduling;
using ConnectionHolder = CylaLia.Core.Connection.ConnectionHolder;
using Translation = CylaLia.Core.Translations.Translation;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    internal partial class MORScheduleResultsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        private void FillColumnRows(string columnUid, string value)
        {
            var activeForm = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // Returns without touching anything when the active form is not of this type, so grid
            // item "9" is only looked up on the schedule results form.
            if (activeForm.TypeEx != "DORBEFEN_MORSEMRESH") return;
            // Freezing stops redraws while the cells change, and the finally block unfreezes the
            // form even if reading the grid or loading the XML throws.
            activeForm.Freeze(true);

            try
            {
                var active = activeForm.Items.Item("9").Specific as SAPbouiCOM.Grid;
                var rowsCount = active.Rows.Count;
                var dt = active.DataTable;
                FastChechAll(dt, columnUid, value, rowsCount);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        private void FastChechAll(SAPbouiCOM.DataTable dt, string columnUID, string value, int countRows)
        {
            var checkColumn = columnUID;
            // The data-only serialization holds rows and cells but no column definitions, so the
            // whole table is changed with one serialize and one load instead of cell by cell.
            var xml = System.Xml.Linq.XDocument.Parse(dt.SerializeAsXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly));

            // Each ColumnUid element naming the column sits beside a Value element under the same
            // Cell, so setting the parent's Value changes that row's cell.
            foreach (var row in xml.Descendants("ColumnUid").Where(d => d.Value == checkColumn))
            {
                (row.Parent).SetElementValue("Value", value);
            }

            var xmlToLoad = xml.ToString();
            // Loads the edited XML back with the same data-only option. If no ColumnUid matched,
            // the unchanged values are reloaded.
            dt.LoadSerializedXML(SAPbouiCOM.BoDataTableXmlSelect.dxs_DataOnly, xmlToLoad);
        }

        /// <summary>
        /// Looks up the form by UID and uses the model stored for it under the key "Model". Errors
        /// are reported on the status bar rather than thrown to the caller.
        /// </summary>
        private static void Reschedule(string FormUID)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            var ct = cancellationTokenSource.Token;
            var model = Core.UI.Tools.FormDataHolder.GetResource(FormUID, "Model");
            ScheduleResultModel res = model;
            var form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
            var items = form.Items;

            var schTab = items.Item("schTab");
            var rscLoadTab = items.Item("rscLoadTab");
            var LockQty = items.Item("LockQty");
            var Link = items.Item("Link");
            var TransactC = items.Item("TransactC");
            var btnOk = items.Item("Ok");
            var btnCancel = items.Item("2");
            var visual = items.Item("VisualBtn");
            var btnaddRow = items.Item("AddRows");
            var enableFilt = items.Item("EnableFilt");
            var btnSearch = items.Item("11");

            // Disabling these tabs and buttons, including cancel and search, keeps the user from
            // acting on the form during rescheduling. The finally block re-enables all eleven.
            schTab.Enabled = false;
            rscLoadTab.Enabled = false;
            LockQty.Enabled = false;
            Link.Enabled = false;
            TransactC.Enabled = false;
            btnOk.Enabled = false;
            btnCancel.Enabled = false;
            visual.Enabled = false;
            btnaddRow.Enabled = false;
            enableFilt.Enabled = false;
            btnSearch.Enabled = false;

            try
            {
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Resheduling"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
                // The task only animates the bar and is not awaited. It advances one step every
                // 100 ms and wraps from 100 back to 1, so a full cycle takes about ten seconds,
                // and it repeats until the token is cancelled.
                Task.Run(() =>
                  {
                      using (var progressBar = new CylaLia.Core.UI.ProgressBars.ProgressBarManager(Core.Connection.ConnectionHolder.Application, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Resheduling"), 100))
                      {
                          while (!ct.IsCancellationRequested)
                          {
                              if (progressBar.Posision == 100)
                              {
                                  progressBar.SetValue(1);
                              }

                              progressBar.NextPosition();
                              Thread.Sleep(100);
                          }
                      }
                  }, cancellationTokenSource.Token);

                // The order matters: edits are read from the form into the model, the model is
                // recomputed, and then its results are written back to the form.
                res.LoadFromForm(form);
                res.Reschedule();
                res.LoadToForm(form);
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MORSchRescheduled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception ex)
            {
                // Any failure from the model calls ends here, so the success message is skipped
                // and only the exception text is shown.
                Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                // Cancelling ends the animation loop at its next check, which comes within about
                // 100 ms.
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
                schTab.Enabled = true;
                rscLoadTab.Enabled = true;
                LockQty.Enabled = true;
                Link.Enabled = true;
                TransactC.Enabled = true;
                btnOk.Enabled = true;
                btnCancel.Enabled = true;
                visual.Enabled = true;
                btnaddRow.Enabled = true;
                enableFilt.Enabled = true;
                btnSearch.Enabled = true;
                // The COM wrappers are released only after they have been re-enabled, so nothing
                // uses them afterward.
                Core.DI.Tools.Memory.ReleaseComObject(new object[] { btnSearch, enableFilt, btnaddRow, visual, btnCancel, btnOk, TransactC, Link, LockQty, rscLoadTab, schTab, items, form });
            }
        }

        /// <summary>
        /// Uses the event's form instead of looking it up by UID. The bar has five positions that
        /// are advanced by hand at each stage.
        /// </summary>
        private static void Reschedule(string FormUID, PItemEvent itemEvent)
        {
            ProgressBarManager progressBar = new ProgressBarManager(CylaLia.Core.Connection.ConnectionHolder.Application, Translation.GetTranslatedMessage("DORBEFEN_Resheduling"), 5);
            try
            {
                ScheduleResultModel sr = FormDataHolder.GetResource(FormUID, "Model");
                progressBar.NextPosition();
                progressBar.NextPosition();
                sr.LoadFromForm(itemEvent.CurrentForm);
                progressBar.NextPosition();
                try
                {
                    // This refusal is swallowed, so LoadToForm still runs and shows the current
                    // state. Other exceptions reach the caller once the bar is disposed.
                    sr.Reschedule(itemEvent.CurrentForm);
                }
                catch (CannotRescheduleManufacturingOrderNotCorrectStatusesException)
                {
                    //no need for more interaction with the user - MOR status changed and this info it visible on the schedule form
                }

                progressBar.NextPosition();
                sr.LoadToForm(itemEvent.CurrentForm);
                progressBar.Stop();
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORSchRescheduled"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);
            }
            finally
            {
                // Closes the bar on failure paths too. On success, Stop has already been called.
                progressBar.Dispose();
            }
        }
    }
}
