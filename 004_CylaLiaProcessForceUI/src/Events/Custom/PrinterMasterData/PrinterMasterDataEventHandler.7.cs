/*
 * Claims item events only from forms of type "DORBEFEN_PrintMstData"; all other behaviour is
 * inherited.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
	internal class PrinterMasterDataEventHandler : ApplicationItemEvent
	{
		public PrinterMasterDataEventHandler()
		{
		}

		[LogAspect]
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Exact, case-sensitive string match.
			bool flag = itemEvent.FormTypeEx == "DORBEFEN_PrintMstData";
			return flag;
		}
	}
}
