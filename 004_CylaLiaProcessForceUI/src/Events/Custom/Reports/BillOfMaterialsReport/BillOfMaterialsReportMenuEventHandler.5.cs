/*
 * Menu event handler whose before- and after-click overrides have empty bodies, so it adds no
 * click behavior of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    [EnableEvent("DORBEFEN_BOMREP")]
    internal class BillOfMaterialsReportMenuEventHandler : ApplicationContextMenuEvent
    {
        public BillOfMaterialsReportMenuEventHandler()
        {
        }

        /// <summary>
        /// BubbleEvent is a by-value bool, so a body assigning it would not reach the caller.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
