/*
 * Declares a handler derived from ApplicationItemEvent and tied to an event identifier through the
 * EnableEvent attribute. It overrides five form-data hooks for add, delete and load with empty
 * bodies, so each call returns without doing anything.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[EnableEvent("-392")]
	internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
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
