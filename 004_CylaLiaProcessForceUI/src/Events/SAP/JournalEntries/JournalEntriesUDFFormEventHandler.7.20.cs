/*
 * Declares an ApplicationItemEvent subclass carrying the same EnableEvent argument as
 * AllFormEventHandler, and overrides the resize, unload and got-focus callbacks with empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[EnableEvent("-392")]
	internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Both resize overrides return at once and leave the ref itemEvent as received.
		/// </summary>
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
