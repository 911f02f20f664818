/*
 * Registers an item-event handler through the attribute and overrides the drag, combo-select and
 * data-source-load callbacks with empty bodies, so these events reach this class but trigger no
 * action.
 */
using PF = CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Enables this handler for the identifier string given to the attribute.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        
        /// <summary>
        /// The item event is passed by reference, but no override here reads or changes it.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDragAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
