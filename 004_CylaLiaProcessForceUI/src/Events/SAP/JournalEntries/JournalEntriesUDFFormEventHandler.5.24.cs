/*
 * Handles SAP UI item events for the form type given in EnableEvent. Only the data-update-before
 * event is passed to the base handler; the other overridden events do nothing.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Activity;
using CylaLia.ProcessForce.UI.Events.Attributes;
using CylaLia.ProcessForce.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    [LogFromAttributeExclude(IncludePrivate = true)]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region SAPEvents

        /// <summary>
        /// Empty override that does not call base, so any base handling of this event is skipped
        /// for this form.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed by ref, so changes base makes are seen by the caller.
            base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
        }


        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
