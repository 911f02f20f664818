/*
 * Wires right-click events for the same form to a context menu manager that the helper builds once
 * per instance. Before and after each right-click, the base handling runs first, then the manager
 * gets the current form and event info.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
	[EnableEvent("DORBEFEN_NcmrTrans")]
	class NcmrTransactionContextMenuInitializer : ApplicationRightClickEvent
	{
		public NcmrTransactionContextMenuInitializer()
		{
			_contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
		}

		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
			_contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo);
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
			_contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo);
		}
	}
}
