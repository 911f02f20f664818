/*
 * Opens the forecast generation form when the registered context menu entry is clicked, handling
 * only the before-action pass of the menu event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.GenerateForecasts
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_GenForcst" context menu entry.
    /// </summary>
    [EnableEvent("DORBEFEN_GenForcst")]
    internal class GenerateForecastContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Extreme]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // A call with BeforeAction false does nothing, so the form opens only during the
            // before-action pass.
            if (menuEvent.BeforeAction)
            {
                GenerateForecastTools.FormStart();
            }
        }
    }
}
