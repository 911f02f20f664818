/*
 * Overrides five ApplicationItemEvent callbacks for form resize, form unload and got-focus events,
 * and each one only passes its form ID and event to the base method, so the handling stays that of
 * ApplicationItemEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
	class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// itemEvent is passed on by ref, so any change the base method makes to it reaches the
		/// caller.
		/// </summary>
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormResizeAfter(FormUID, ref itemEvent);
		}
		public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormResizeBefore(FormUID, ref itemEvent);
		}
		public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormUnLoadAfter(FormUID, ref itemEvent);
		}
		public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnFormUnLoadBefore(FormUID, ref itemEvent);
		}
		public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
		{
			base.OnGotFocusAfter(FormUID, ref itemEvent);
		}
	}
}
