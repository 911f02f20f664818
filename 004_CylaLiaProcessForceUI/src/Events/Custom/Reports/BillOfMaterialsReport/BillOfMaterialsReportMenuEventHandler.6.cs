/*
 * Registers a context menu handler under the attribute's event key; both click hooks are
 * overridden with empty bodies, so neither runs any code.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Reports.BillOfMaterialsReport
{
    using Core.UI.Attributes;
    using Core.UI.Events;

    [EnableEvent("DORBEFEN_BOMREP")]
    internal class BillOfMaterialsReportMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Neither body calls base, so any inherited behaviour for these hooks is skipped.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
