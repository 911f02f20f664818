/*
 * Handles form events for the form marked by the attribute's code: it overrides the key-down, load
 * and menu-highlight callbacks, both before and after, with empty bodies, so those events run no
 * code from this class and replace any base behaviour for them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent( "-392" )]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Event

        public override void OnFormKeyDownBefore( string FormUID, ref PItemEvent itemEvent )
        {
        }

        public override void OnFormLoadAfter( string FormUID, ref PItemEvent itemEvent )
        {
        }

        public override void OnFormLoadBefore( string FormUID, ref PItemEvent itemEvent )
        {
        }

        public override void OnFormMenuHighLightAfter( string FormUID, ref PItemEvent itemEvent )
        {
        }

        public override void OnFormMenuHighLightBefore( string FormUID, ref PItemEvent itemEvent )
        {

        }
        #endregion
    }
}
