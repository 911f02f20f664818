using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    internal partial class GanttChartEventHandler
    {
        /// <summary>The press of "AddRes" that opened the resource selector; its form takes the chosen resources.</summary>
        private PItemEvent _itemEvent;

        /// <summary>Set while the handler closes the chart's form itself (the second close of OnFormCloseBefore).</summary>
        private bool Internal { get; set; }
    }
}
