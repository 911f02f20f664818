/*
 * Toggles a diagnostic data-collection session from a form that has a Start button and a grid of
 * profiles. Starting asks the user to accept a disclaimer, then builds a session (loaded with the
 * selected row's Path if a row is selected), registers it in DiagnosticManager under an empty key,
 * starts collecting and turns the app-bar text red. Stopping looks up the session by that same
 * empty key, stops it, restores the app bar, unregisters it, then offers a save dialog on a
 * separate STA thread to copy the returned file. The grid click handlers turn cell clicks into row
 * selections, which GetSelectedProfile reads when a session starts.
 */
using CylaLia.ProcessForce.Diagnostics;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.DiagnosticSession
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DiagSession")]
    internal class DiagnosticSessionEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Start")
            {
                var button = itemEvent.CurrentForm.Items.Item("Start").Specific as SAPbouiCOM.Button;
                if (CylaLia.Core.Diagnostics.DiagnosticManager.IsDebugSessionActive())
                {
                    // The caption changes only when StopDebugCollecting returns true, so it stays
                    // "Stop" if the user declines the Gantt prompt.
                    if (StopDebugCollecting())
                    {
                        button.Caption = "Start";
                    }
                }
                else
                {
                    StartDebugCollecting(itemEvent.CurrentForm);
                    // This is checked again because StartDebugCollecting returns without starting
                    // anything when the disclaimer is declined.
                    if (CylaLia.Core.Diagnostics.DiagnosticManager.IsDebugSessionActive())
                        button.Caption = "Stop";
                }
            }
        }
        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Clicks on the grid with a negative row are not passed on.
            if (itemEvent.ItemUID == "Grid" && itemEvent.Row < 0)
                SetBubbleEvent(false);
        }
        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Skipping inner events and clicks already on RowsHeader keeps the programmatic
            // RowsHeader click below from re-entering this branch.
            if (itemEvent.ItemUID == "Grid" && !itemEvent.InnerEvent && itemEvent.ColUID != "RowsHeader" && itemEvent.Row >= 0)
            {
                var form = itemEvent.CurrentForm;
                ((SAPbouiCOM.Grid)form.Items.Item("Grid").Specific).Columns.Item("RowsHeader").Click(itemEvent.Row);
            }
        }
        private void StartDebugCollecting(SAPbouiCOM.Form frm)
        {
            if (Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DiagSessionDisclaimer"), 1,
                Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No")) != 1)
                return;
            // An empty path (no row selected) starts a session without added settings.
            StartDiagnosticSession(GetSelectedProfile(frm));
        }

        public static void StartDiagnosticSession(string filePath)
        {
            var debugSession = new PFUIDebugSession(string.Empty);
            if (!string.IsNullOrEmpty(filePath))
                debugSession.AddSettings(filePath);
            // The empty key must match the one used by GetDebugSession and RemovesDebugSession in
            // StopDebugCollecting.
            CylaLia.Core.Diagnostics.DiagnosticManager.AddsDebugSession(string.Empty, debugSession);

            debugSession.StartCollectingAll();

            CylaLia.Core.UI.ProgressBars.ProgressBarManager.SetTextInAppBar("Collecting Diagnostic data...");
            Color statusBarColors = Color.Red;
            CylaLia.Core.UI.ProgressBars.ProgressBarManager.SetTextBackgroundColor(statusBarColors.ToArgb());
        }
        private bool StopDebugCollecting()
        {
            try
            {
                // If GetForm throws, the empty catch skips the confirmation and the stop goes
                // ahead. The prompt appears only when the lookup succeeds.
                Core.Connection.ConnectionHolder.Application.Forms.GetForm("DORBEFEN_GanttChart", 0);
                if (Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DiagSessionGantForm"), 1,
                    Core.Translations.Translation.GetTranslatedMessage("Yes"), Core.Translations.Translation.GetTranslatedMessage("No")) != 1)
                    return false;
            }
            catch { }

            var debugSession = CylaLia.Core.Diagnostics.DiagnosticManager.GetDebugSession(string.Empty);
            string file = debugSession.Stop();
            CylaLia.Core.UI.ProgressBars.ProgressBarManager.DisableTextInAppBar();
            CylaLia.Core.UI.ProgressBars.ProgressBarManager.ResetTextBackgroundColor();
            // From here on, the session is reachable only through the returned file path.
            debugSession = null;
            CylaLia.Core.Diagnostics.DiagnosticManager.RemovesDebugSession(string.Empty);

            Exception copyException = null;
            // The dialog runs on its own thread. The copy error is read only after Join, so it is
            // visible to the rest of this method.
            Thread t_ = new Thread(delegate ()
            {
                SaveFileDialog saveFile = new SaveFileDialog();
                saveFile.FileName = "ProcessForceDiagnosticSession.zip";
                saveFile.Filter = "Zip files (*.zip)| *.zip";
                saveFile.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                saveFile.RestoreDirectory = true;
                // A topmost, minimized owner form is passed so the dialog opens above the client
                // window.
                if (saveFile.ShowDialog(new Form() { TopMost = true, WindowState = FormWindowState.Minimized }) == DialogResult.OK)
                {
                    try
                    {
                        File.Copy(file, saveFile.FileName, true);
                    }
                    catch (Exception ex)
                    {
                        // Kept for the calling thread: an exception left on this thread would end
                        // the whole client.
                        copyException = ex;
                    }
                }
            });
            // SaveFileDialog needs a single-threaded apartment.
            t_.SetApartmentState(ApartmentState.STA);
            t_.Start();
            // Join blocks the caller until the dialog is closed and any copy has finished.
            t_.Join();
            if (copyException != null)
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(copyException.Message, true, copyException);
            // This returns true even when the dialog is cancelled or the copy fails, because the
            // session is already stopped by then.
            return true;
        }
        private string GetSelectedProfile(SAPbouiCOM.Form frm)
        {
            var grid = frm.Items.Item("Grid").Specific as SAPbouiCOM.Grid;
            // Takes the first selected row in selection order. A negative value is treated as no
            // selection.
            int selectedRow = grid.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            if (selectedRow < 0)
                return string.Empty;
            SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("Actions");
            // The grid row is mapped to its DataTable row before Path is read, because the two
            // indexes need not match.
            int index = grid.GetDataTableRowIndex(selectedRow);
            return dt.GetValue("Path", index);
        }
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only forms whose FormTypeEx is "DiagSession" are routed to this handler.
            return itemEvent.FormTypeEx.Equals("DiagSession");
        }
    }
}
