/*
 * Print, print-data and right-click item events for the "-392" target are routed into this
 * ApplicationItemEvent subclass, where each override only forwards the form UID and event to the
 * base implementation, adding no logic of its own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[EnableEvent("-392")]
	class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
		public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// Passing itemEvent by ref lets any change the base makes to it reach the caller.
			base.OnPrintBefore(FormUID, ref itemEvent);
		}

		public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnPrintDataAfter(FormUID, ref itemEvent);
		}

		public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnPrintDataBefore(FormUID, ref itemEvent);
		}

		public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnRightClickAfter(FormUID, ref itemEvent);
		}

		public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnRightClickBefore(FormUID, ref itemEvent);
		}
	}
}
