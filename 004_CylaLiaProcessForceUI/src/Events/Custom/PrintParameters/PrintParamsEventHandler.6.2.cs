/*
 * Overrides five after-event item callbacks of ApplicationItemEvent with empty bodies, so focus,
 * combo-select, click and double-click events reaching here trigger nothing.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	class PrintParamsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// The itemEvent is passed by ref but left unchanged.
		/// </summary>
		public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
