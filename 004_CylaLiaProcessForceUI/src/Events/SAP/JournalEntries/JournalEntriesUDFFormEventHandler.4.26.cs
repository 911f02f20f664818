/*
 * Forwards five form data events (add before, delete before and after, load before and after) to
 * ExtereemCases.InvokeForAllCases, passing the form UID and event object unchanged. The handlers
 * hold no state and add no logic of their own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Messaging;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute ties this handler to the "-392" identifier.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The PostSharp Log aspect wraps each override for diagnostic logging; AttributeExclude =
        /// false keeps it applied.
        /// </summary>
        [Log(AttributeExclude = false)]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ExtereemCases.InvokeForAllCases(FormUID, itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ExtereemCases.InvokeForAllCases(FormUID, itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ExtereemCases.InvokeForAllCases(FormUID, itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ExtereemCases.InvokeForAllCases(FormUID, itemEvent);
        }

        [Log(AttributeExclude = false)]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ExtereemCases.InvokeForAllCases(FormUID, itemEvent);
        }
    }
}
