/*
 * Overrides five item-event hooks of ApplicationItemEvent for one SAP Business One form. Every
 * override has an empty body, so data-source loads, double-clicks and report edits pass through
 * without action.
 */
using CylaLia.Core.UI.Events;
using sapApp5 = CylaLia.Core.Application;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Winapi;
using SAPbouiCOM;
using SAPSharedSources;
using CylaLia.ProcessForce.Forms.SAP.JournalEntries;
using CylaLia.ProcessForce.ServiceCalls.SAP.JournalEntriesFormService;
using CylaLia.ProcessForce.Constants.SAP.JournalEntriesFormService;
using CylaLia.Core;
using CylaLia.ProcessForce.Constants.SAP.CapacityCalendarDialog;
using CylaLia.ProcessForce.Forms.SAP.SearchableCombobox;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using sapApp = CylaLia.Core.Application;
using sbo = SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The EnableEvent attribute links this handler to the identifier "-392", given as a string.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Left empty, so itemEvent is passed by ref but not modified.
        /// </summary>
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// Both report-edit hooks, before and after, are empty too.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
