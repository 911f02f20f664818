/*
 * Derives from ApplicationItemEvent and overrides five before-event handlers (print, print data,
 * report editing, choose-from-list and right-click), each with an empty body.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.Pickers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	class PrintParamsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// None of these overrides calls the base method, so the inherited handling is replaced by
		/// nothing, and the ref itemEvent is left unchanged.
		/// </summary>
		public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
		public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
