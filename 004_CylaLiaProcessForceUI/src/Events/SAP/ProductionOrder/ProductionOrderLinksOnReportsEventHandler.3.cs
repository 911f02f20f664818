/*
 * Handles item events only for form types listed in the shared SupportedReportForms collection,
 * and sets that same static state's IsLinkClicked flag before a matrix link press is processed.
 * HandleEvent acts as the filter deciding whether this handler takes an event.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.Abstract;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Menu;
using CylaLia.ProcessForce.UI.Menu.EventArguments;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;
using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent]
    [CylaLia.Core.UI.Attributes.ApplyFilter(new string[] { "154" })]
    class ProductionOrderLinksOnReportsEventHandler : ApplicationItemEvent
    {
        public ProductionOrderLinksOnReportsEventHandler()
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only ever set to true here; this class never clears it.
            SupportedReportForms.IsLinkClicked = true;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // A missing or empty form list means no event is handled, so both checks return false.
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
