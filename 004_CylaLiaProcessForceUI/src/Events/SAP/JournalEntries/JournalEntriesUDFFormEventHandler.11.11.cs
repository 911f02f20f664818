/*
 * Derives from ApplicationItemEvent under an EnableEvent attribute and overrides five matrix item
 * events with empty bodies, so none of them runs code here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[EnableEvent("-392")]
	internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Every override here, before or after, leaves the itemEvent passed by ref unchanged.
		/// </summary>
		public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
