/*
 * Subclasses ApplicationItemEvent and overrides five before-event callbacks with empty bodies;
 * none calls the base implementation.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    /// <summary>
    /// The string "63" is simply passed to EnableEvent as given.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Although itemEvent is passed by ref, no override here reads or changes it.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
