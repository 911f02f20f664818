/*
 * Performs a deferred matrix refresh for the form type given in the attribute: when an event
 * arrives for the form recorded in FormUIDToUpdate while UpdateNeeded is set, the pending
 * cfltoUpdate value is passed to SetMatrixData once. The choose-from-list and click overrides do
 * nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[EnableEvent("-392")]
	internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
	{
		public JournalEntriesUDFFormEventHandler() : base() { }
		public override void OnEveryEvent(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
			{
				// The flag and stored fields are cleared before SetMatrixData runs, with the
				// pending value kept in a local first, so an event raised during that call does
				// not repeat the update.
				UpdateNeeded = false;
				var tempCFLOfComboCenter = cfltoUpdate;
				FormUIDToUpdate = "";
				cfltoUpdate = null;
				SetMatrixData(tempCFLOfComboCenter, FormUID);
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}
	}
}
