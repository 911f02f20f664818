/*
 * Overrides five before-item-event hooks of ApplicationItemEvent with empty bodies, so print,
 * print data, report edit, choose-from-list and right-click events get no handling here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Utilites.Services.PrintParameters.BusinessObjects;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	[Log]
	internal class PrintParamsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// No override calls base, so the base class versions never run for these events.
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
