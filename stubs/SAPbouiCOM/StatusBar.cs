// Stand-in for the ERP client's UI API (SAPbouiCOM): the status bar and its progress bar, printed on
// standard output as "STATUS <type>: text".
using System;

namespace SAPbouiCOM
{
    public partial class StatusBar : IStatusBar
    {
        internal Application Application { get; set; }

        /// <summary>
        /// Seconds is ignored in this stub, unlike the client, which keeps the message in the
        /// status bar for that long.
        /// </summary>
        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Medium, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error)
        {
            Show(Text, Type);
        }

        public void SetSystemMessage(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Medium, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error,
            string Param1 = "", string Param2 = "", string Param3 = "", int Param4 = 0)
        {
            Show(Text, Type);
        }

        /// <summary>
        /// Stoppable is ignored in this stub, unlike the client, which gives the progress bar a
        /// stop button when it is true.
        /// </summary>
        public ProgressBar CreateProgressBar(string Text, int Maximum, bool Stoppable)
        {
            return new ProgressBar(Text, Maximum);
        }

        internal void Show(string text, BoStatusBarMessageType type)
        {
            Client.Print("STATUS " + TypeName(type) + ": " + text);
            Application?.RaiseStatusBarEvent(text, type);
        }

        private static string TypeName(BoStatusBarMessageType type)
        {
            switch (type)
            {
                case BoStatusBarMessageType.smt_Error: return "error";
                case BoStatusBarMessageType.smt_Warning: return "warning";
                case BoStatusBarMessageType.smt_Success: return "success";
            }
            return "info";
        }
    }

    /// <summary>A progress bar in the status bar; printed when it starts and stops.</summary>
    public partial class ProgressBar : IDisposable
    {
        private int value;

        internal ProgressBar(string text, int maximum)
        {
            Text = text ?? string.Empty;
            Maximum = maximum;
            Client.Print("PROGRESS: " + Text + " (0/" + maximum + ")");
        }

        public string Text { get; set; }
        public int Maximum { get; set; }

        public int Value
        {
            get => value;
            set => this.value = Math.Max(0, Math.Min(value, Maximum));
        }

        public void Stop()
        {
            if (Stopped) return;
            Stopped = true;
            Client.Print("PROGRESS: " + Text + " done (" + value + "/" + Maximum + ")");
        }

        internal bool Stopped { get; private set; }

        public void Dispose() => Stop();
    }
}
