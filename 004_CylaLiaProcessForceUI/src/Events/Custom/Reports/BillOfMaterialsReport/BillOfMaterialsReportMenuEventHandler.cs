using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    /// <summary>
    /// The attribute ties this handler to the "DORBEFEN_BOMREP" menu entry, so both overrides run only
    /// for clicks on that entry.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_BOMREP")]
    class BillOfMaterialsReportMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty on purpose: clicks on this entry get no extra handling before or after the click.
        /// </summary>
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }

        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }
    }
}
