/*
 * Handles data events for forms of type "45", passing load events on to the base handler and doing
 * nothing before an add.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
	[EnableEvent("45")]
	internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
	{
		/// <summary>
		/// Does not call the base method, so no base add-before handling runs for this form.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataLoadAfter(ref businessObjectInfo);
		}

		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataLoadBefore(ref businessObjectInfo);
		}

		/// <summary>
		/// Claims an event only when the extended form type is exactly "45", compared
		/// case-sensitively as a string.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "45";
		}
	}
}
