/*
 * Overrides the print, print-data and right-click callbacks of an item-event handler with empty
 * bodies, so these events reach this class and do nothing.
 */
using Microsoft.Win32;
using System.Windows.Forms;
#pragma warning disable

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	[global::CylaLia.Core.UI.Attributes.EnableEvent("-392")]
	class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		#region Print events
		public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		public override void OnPrintDataAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		/// <summary>
		/// The right-click handlers sit inside the print region. Like the print handlers, they run
		/// no code and do not call the base implementation.
		/// </summary>
		public override void OnRightClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		public override void OnRightClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}
		#endregion
    }
}
