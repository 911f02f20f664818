/*
 * Subscribes a handler to item events via the EnableEvent attribute and overrides five of
 * ApplicationItemEvent's callbacks with empty bodies, so none of them runs any code here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{

    /// <summary>
    /// The attribute's "-392" argument is passed exactly as written.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of the overrides call the base method, so only these empty bodies run for them.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
