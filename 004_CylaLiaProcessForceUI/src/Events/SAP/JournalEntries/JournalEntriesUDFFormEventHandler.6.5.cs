/*
 * Handles item events for the form id given to EnableEvent. Each of its five overrides (data
 * update before and after, deactivate before and after, key down after) only forwards to
 * ApplicationItemEvent, so behaviour stays that of the base class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Utility;
using PostSharp.Patterns.Diagnostics;
using log = NLog.LogManager;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[EnableEvent("-392")]
	class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
        /// <summary>
        /// itemEvent is passed on by ref, so any change the base makes to it reaches the caller.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormDataUpdateBefore(FormUID, ref itemEvent);
		}

		public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormDeactivateAfter(FormUID, ref itemEvent);
		}

		public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormDeactivateBefore(FormUID, ref itemEvent);
		}

		/// <summary>
		/// Key down has only an After override here.
		/// </summary>
		public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);            
        }
    }
}
