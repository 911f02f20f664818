/*
 * Handles data events for forms whose type is "45": load events go on to the base class, while the
 * add-before event is taken over and does nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
  [EnableEvent("45")]
  internal class BatchNumberTransactionReportDataEventhandler : ApplicationDataEvent
  {
    /// <summary>
    /// Empty on purpose in effect: without a base call, the base class's add-before code is not run
    /// for these forms.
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

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Ordinal string match on the same value given to EnableEvent.
      return businessObjectInfo.FormTypeEx == "45";
    }
  }
}
