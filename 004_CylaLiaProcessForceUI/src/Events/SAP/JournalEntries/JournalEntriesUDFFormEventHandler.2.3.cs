/*
 * Handles item events for one form through an ApplicationItemEvent subclass enabled by the
 * attribute below; each override has an empty body and does not call the base method, so these
 * five events run no code here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The string argument is passed to EnableEvent as shown.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        { }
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
