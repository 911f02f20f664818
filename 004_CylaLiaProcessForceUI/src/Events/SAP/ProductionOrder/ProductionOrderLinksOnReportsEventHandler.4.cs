/*
 * Records that a matrix link was pressed on a supported report form, which makes
 * ProductionOrderDataEventHandler redirect the next production order load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent]
    [ApplyFilter(new string[] { "154" })]
    internal class ProductionOrderLinksOnReportsEventHandler : ApplicationItemEvent
    {
        public ProductionOrderLinksOnReportsEventHandler() : base()
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SupportedReportForms.IsLinkClicked = true;
        }

        // A null or empty form list returns false, so no form is handled. Otherwise the form type
        // must be in the list.
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (SupportedReportForms.Forms == null)
            {
                return false;
            }

            if (SupportedReportForms.Forms.Count == 0)
            {
                return false;
            }

            return SupportedReportForms.Forms.Contains(itemEvent.FormTypeEx);
        }
    }
}
