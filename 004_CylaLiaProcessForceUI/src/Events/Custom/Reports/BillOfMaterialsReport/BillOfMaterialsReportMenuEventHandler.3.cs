/*
 * Declares a context-menu event handler whose before-click and after-click overrides just hand
 * each event on to the base class unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    [EnableEvent("DORBEFEN_BOMREP")]
    class BillOfMaterialsReportMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// BubbleEvent is passed by value, so nothing done with it here reaches the caller's flag.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
        }
    }
}
