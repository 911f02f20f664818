/*
 * Declares an item-event handler, registered through the EnableEvent attribute with the value
 * "63", that overrides five before-stage events of ApplicationItemEvent with empty bodies.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("63")]
    class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the event by ref, so code added here could change the event the
        /// caller sees; as written, each one returns without touching it.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
