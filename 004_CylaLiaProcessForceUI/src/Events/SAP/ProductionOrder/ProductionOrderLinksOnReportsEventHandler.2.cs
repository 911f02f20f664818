/*
 * Sets a shared link-clicked flag before a matrix link press, and limits this handler to item
 * events whose form type appears in the shared supported report form list.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent]
    [ApplyFilter(new string[] { "154" })]
    class ProductionOrderLinksOnReportsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SupportedReportForms.IsLinkClicked = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // A null or empty form list turns this handler off for every form.
            if (SupportedReportForms.Forms == null)
                return false;
            if (SupportedReportForms.Forms.Count == 0)
                return false;
            return SupportedReportForms.Forms.Contains(itemEvent.FormTypeEx);
        }
    }
}
