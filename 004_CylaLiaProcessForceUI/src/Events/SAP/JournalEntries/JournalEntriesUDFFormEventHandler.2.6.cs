/*
 * Subclass of ApplicationItemEvent, enabled through the EnableEvent attribute, whose five
 * overrides for drag, combo selection and data-source load all have empty bodies, so this class
 * adds no behaviour for those events.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[EnableEvent("-392")]
	internal class JournalEntriesUDFFormEventHandler:ApplicationItemEvent
	{
		/// <summary>
		/// Each override leaves itemEvent unchanged even though it is passed by reference.
		/// </summary>
		public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{

		}
		public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
