/*
 * Declares a context-menu event handler tied by attribute to an event id, whose before- and
 * after-click overrides run no code.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    [EnableEvent("DORBEFEN_BOMREP")]
    internal class BillOfMaterialsReportMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Neither override calls the base method, so any handling the base class gives these hooks
        /// is skipped.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
