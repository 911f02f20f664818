// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: a progress bar on the client's status bar.

using System;

namespace CylaLia.Core.UI.ProgressBars
{
    /// <summary>
    /// A progress bar on the client's status bar that its caller moves forward step by step; with
    /// ShowCount the text carries the position ("message (3/10)").
    /// </summary>
    public class ProgressBarTool : IDisposable
    {
        private readonly SAPbouiCOM.ProgressBar progressBar;

        private string message;

        public ProgressBarTool(SAPbouiCOM.StatusBar statusBar, int maximum, string message)
        {
            this.message = message ?? string.Empty;
            progressBar = statusBar.CreateProgressBar(this.message, Math.Max(maximum, 1), false);
        }

        public bool ShowCount { get; set; }

        public string Message
        {
            get { return message; }
            set { message = value ?? string.Empty; SetText(); }
        }

        public int Maximum
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = Math.Max(value, 1); SetText(); }
        }

        public void MoveForward(int steps)
        {
            progressBar.Value = progressBar.Value + steps;
            SetText();
        }

        private void SetText()
        {
            progressBar.Text = ShowCount ? message + " (" + progressBar.Value + "/" + progressBar.Maximum + ")" : message;
        }

        public void Dispose()
        {
            progressBar.Stop();
        }
    }
}
