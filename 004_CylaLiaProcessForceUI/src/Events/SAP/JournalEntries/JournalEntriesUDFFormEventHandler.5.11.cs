using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Application.Logging;
using CylaLia.ProcessForce.UI.Forms.SAP.JournalEntries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Handles the add, delete and load data events of the form type named in EnableEvent, before
    /// and after each action. Every override here has an empty body, so the item event passed by
    /// ref is returned unchanged and no action is blocked or altered. Any handling added here runs
    /// for each such event.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Called when [form data add before].
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        /// <summary>
        /// Called when [form data delete before].
        /// </summary>
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Called when [form data delete after].
        /// </summary>
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Called when [form data load after].
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called when [form data load before].
        /// </summary>
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
