using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    /// <summary>
    /// The attribute ties this handler to the "DORBEFEN_BOMREP" menu entry; changing the string
    /// detaches it.
    /// </summary>
    [EnableEvent("DORBEFEN_BOMREP")]
    internal class BillOfMaterialsReportMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Both overrides are empty, so clicks pass through unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
