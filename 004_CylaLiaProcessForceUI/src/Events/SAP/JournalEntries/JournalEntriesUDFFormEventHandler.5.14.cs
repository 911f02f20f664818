/*
 * Handler class tagged "-392" that derives from ApplicationItemEvent and overrides five form-data
 * hooks with empty bodies, so each replaces the base version with no action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries{
	[EnableEvent("-392")]
	class JournalEntriesUDFFormEventHandler:CylaLia.Core.UI.Events.ApplicationItemEvent{
		/// <summary>
		/// The base method is not called here, so any work the base class does before a data add is
		/// skipped.
		/// </summary>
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
