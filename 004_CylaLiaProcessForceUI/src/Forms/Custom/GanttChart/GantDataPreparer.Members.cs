using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    internal partial class GantDataPreparer
    {
        /// <summary>The progress bar of the load in progress (LoadPackage, RefreshPackage make it).</summary>
        private static ProgressBarManager pbManager;
    }
}
