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
