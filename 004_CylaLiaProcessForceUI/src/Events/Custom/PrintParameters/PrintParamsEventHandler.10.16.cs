/*
 * Reacts to five form events (resize, key down, menu highlight, print and print data) by asking
 * the shared PrintParamsHandler instance to refresh the print parameter choosers on the form that
 * raised the event.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	/// <summary>
	/// Each override passes only the form UID on to the refresh, and none of them reads the item
	/// event argument.
	/// </summary>
	class PrintParamsEventHandler : ApplicationItemEvent
	{
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			PrintParamsHandler.Instance.RefreshPrintParametersChoosers(FormUID);
		}

		public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
			PrintParamsHandler.Instance.RefreshPrintParametersChoosers(FormUID);
		}

		public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
		{
			PrintParamsHandler.Instance.RefreshPrintParametersChoosers(FormUID);
		}
		public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
		{
			PrintParamsHandler.Instance.RefreshPrintParametersChoosers(FormUID);
		}
		public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
		{
			PrintParamsHandler.Instance.RefreshPrintParametersChoosers(FormUID);
		}

	}
}
