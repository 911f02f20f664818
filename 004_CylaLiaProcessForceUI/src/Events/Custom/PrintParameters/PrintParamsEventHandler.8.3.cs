/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so these item
 * events do nothing here and the base implementations are not run.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Grid;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	class PrintParamsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// None of these overrides calls base, so any base behavior for these events is skipped;
		/// code added to a body runs after the event.
		/// </summary>
		[Extreme]
		public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		[Extreme]
		public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		[Extreme]
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		[Extreme]
		public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		[Extreme]
		public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
