/*
 * Marks that a matrix link was pressed on a form whose type is listed in
 * SupportedReportForms.Forms by setting the shared SupportedReportForms.IsLinkClicked flag in the
 * before-phase of the press.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent]
    [ApplyFilter(new string[] { "154" })]
    class ProductionOrderLinksOnReportsEventHandler : ApplicationItemEvent
    {

        public ProductionOrderLinksOnReportsEventHandler() : base()
        {

        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SupportedReportForms.IsLinkClicked = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // A null or empty form list rejects every event, so the flag is never set.
            if (SupportedReportForms.Forms == null)
                return false;
            if (SupportedReportForms.Forms.Count == 0)
                return false;
            return SupportedReportForms.Forms.Contains(itemEvent.FormTypeEx);
        }
    }

}
