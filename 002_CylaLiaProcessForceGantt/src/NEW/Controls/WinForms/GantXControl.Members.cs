namespace CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms
{
    public partial class GantXControl
    {
        /// <summary>Ends collecting for the add-on's debug session (the chart's form closes while a session is active).</summary>
        public void StopDebugCollecting()
        {
            DebugFolder = null;
            DebugSettingsFile = null;
        }
    }
}

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms
{
    public partial class GantXControl
    {
        /// <summary>The folder of the add-on's debug session the control collects into (null when not collecting).</summary>
        public string DebugFolder { get; private set; }

        /// <summary>The logging settings file the debug session loaded.</summary>
        public string DebugSettingsFile { get; private set; }

        /// <summary>Starts collecting for the add-on's debug session: its folder and its logging settings file.</summary>
        public void StartDebugCollectingMode(string debugFolder, string settingsFile)
        {
            DebugFolder = debugFolder;
            DebugSettingsFile = settingsFile;
        }
    }
}
