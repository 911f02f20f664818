/*
 * Declares an item-event handler tagged with the EnableEvent attribute and the identifier "-392".
 * Its five form-data overrides for add-before, delete and load all have empty bodies.
 */
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Each empty body leaves itemEvent unchanged and does not call the base class's version of
        /// the method.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
