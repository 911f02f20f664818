/*
 * Tags an item-event handler with EnableEvent("-392") and overrides five drag, combo-select and
 * data-source-load hooks with empty bodies, so those events do nothing in this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each empty override replaces any base-class behaviour for its event, so add logic inside
        /// these bodies rather than relying on the base.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent) { }
    }
}
