using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.MappedEvents;
using CylaLia.ProcessForce.Forms;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    /// <summary>
    /// Registered for the "DORBEFEN_BOMREP" menu entry; the aspect supplies call logging, so these
    /// empty overrides still produce logged before and after calls.
    /// </summary>
    [LogAspect]
    [EnableEvent("DORBEFEN_BOMREP")]
    class BillOfMaterialsReportMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty, so the click proceeds with no added handling.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
