/*
 * Marks an ApplicationItemEvent subclass with the EnableEvent attribute and overrides its
 * key-down, lost-focus and matrix-collapse handlers with empty bodies, so these item events get no
 * added handling here.
 */
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler :
     ApplicationItemEvent
    {
        /// <summary>
        /// Each override takes the item event by ref, yet none reads or changes it.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }        
    }
}
