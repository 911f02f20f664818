/*
 * Declares an item-event handler, marked with the EnableEvent attribute and "-392", whose five
 * overrides only forward each call unchanged to the ApplicationItemEvent base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Customization.UDO;
using CylaLia.ProcessForce.QueryManager;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// FormUID and the same itemEvent reference go to the base, so any change the base makes to
        /// itemEvent reaches the caller.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Adds nothing before the base runs, so the base's handling of the event stands.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnKeyDownBefore(FormUID, ref itemEvent);
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusAfter(FormUID, ref itemEvent);
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnLostFocusBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Also forwards unchanged.
        /// </summary>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }
    }
}
