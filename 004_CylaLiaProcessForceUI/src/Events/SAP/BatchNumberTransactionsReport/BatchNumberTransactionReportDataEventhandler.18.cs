/*
 * Handles data events for forms of type "45". The load events pass straight through to the base
 * handler, and HandleEvent limits this handler to that form type.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
	[EnableEvent("45")] 
	internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
	{
		[Log]
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		[Log]
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataLoadAfter(ref businessObjectInfo);
		}

		[Log]
		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataLoadBefore(ref businessObjectInfo);
		}

		[Log]
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The form type must exactly equal the "45" given in EnableEvent above, so both values
			// need to change together.
			return businessObjectInfo.FormTypeEx == "45";
		}

	}
}
