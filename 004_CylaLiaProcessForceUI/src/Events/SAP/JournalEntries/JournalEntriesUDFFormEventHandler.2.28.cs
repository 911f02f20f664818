/*
 * Registers a handler for one form type's item events through the EnableEvent attribute. It
 * overrides five before/after hooks of ApplicationItemEvent with empty bodies, so those events
 * reach this class and it takes no action on them.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DataRetrievers.ProductionGridOrderMaterial;
using CylaLia.ProcessForce.API.Documents.Confirmations;
using CylaLia.ProcessForce.API.Documents.Confirmations.ProductionOrders;
using CylaLia.ProcessForce.API.Documents.LaborTimes;
using CylaLia.ProcessForce.API.Documents.Orders;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Onboarding;
using CylaLia.ProcessForce.UI.Settings;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute's string ties this handler to one form type's events.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref but never changed here, so data-source loading goes on
        /// unaltered by this handler.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the other Before hooks here, this leaves itemEvent untouched.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
