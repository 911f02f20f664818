/*
 * Subclasses ApplicationItemEvent for the form type named in its EnableEvent attribute and
 * overrides five form events, each with an empty body, so none of them runs any code here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Event handlers
        /// <summary>
        /// Left empty, so key presses on this form get no handling from this class.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion Event handlers
    }
}
