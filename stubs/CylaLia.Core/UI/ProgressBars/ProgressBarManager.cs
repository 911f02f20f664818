// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A progress bar on the client's status bar (text looked up as a translation key first), and the
// text the add-on shows in the client's application bar.
using System;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.Core.UI.ProgressBars
{
    public partial class ProgressBarManager : IDisposable
    {
        private readonly ProgressBar progressBar;

        private int max;

        public ProgressBarManager(Application application, string text, int max)
        {
            this.max = max;
            progressBar = application.StatusBar.CreateProgressBar(Translation.GetTranslatedMessage(text ?? string.Empty), Math.Max(max, 1), false);
        }

        public int Max
        {
            get { return max; }
            set
            {
                max = value;
                progressBar.Maximum = Math.Max(value, 1);
            }
        }

        /// <summary>The position in percent of the maximum.</summary>
        public int Posision => max <= 0 ? 100 : (int)(100L * progressBar.Value / max);

        public void SetText(string text)
        {
            progressBar.Text = Translation.GetTranslatedMessage(text ?? string.Empty);
        }

        public void SetValue(int value)
        {
            progressBar.Value = value;
        }

        public void NextPosition()
        {
            progressBar.Value = progressBar.Value + 1;
        }

        public void Stop()
        {
            progressBar.Stop();
        }

        public void CloseDisplayTextField()
        {
            Stop();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>The text the add-on shows in the client's application bar (null: none).</summary>
        public static string AppBarText { get; private set; }

        /// <summary>The background colour (ARGB) of that text; null is the client's own.</summary>
        public static int? AppBarTextBackgroundColor { get; private set; }

        public static void SetTextInAppBar(string text)
        {
            AppBarText = text;
            CylaLia.Core.Connection.ConnectionHolder.Application?.StatusBar.SetText(text, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
        }

        public static void DisableTextInAppBar()
        {
            AppBarText = null;
        }

        public static void SetTextBackgroundColor(int argb)
        {
            AppBarTextBackgroundColor = argb;
        }

        public static void ResetTextBackgroundColor()
        {
            AppBarTextBackgroundColor = null;
        }
    }
}
