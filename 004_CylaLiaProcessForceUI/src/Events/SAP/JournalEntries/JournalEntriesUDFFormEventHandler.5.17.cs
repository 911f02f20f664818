/*
 * Overrides five form-data hooks of ApplicationItemEvent (add before, delete before and after,
 * load before and after), all with empty bodies, in a class marked by EnableEvent with the string
 * "-392".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The event is passed by ref, so an override could change what the caller sees; none here
        /// does.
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
