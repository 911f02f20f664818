using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ContinuousPeriodsChart
{
    partial class ContinuousPeriodsChartEventHandler
    {
        /// <summary>Scales the chart's rectangle with the form (made when the form loads).</summary>
        private RectangleResizer rectangleResizer;
    }
}
