/*
 * Reapplies the edit-lock setting to the journal entries UDF form when it loads its data source,
 * is double-clicked, or runs edit report. Each handler reads the same settings flag and passes it
 * to JournalEntriesUDFForm.DisableEditions.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.SAP;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Binds this handler to the form type named by the attribute's string, and the Log attribute
    /// traces its calls at debug level.
    /// </summary>
    [EnableEvent("-392")]
    [Log(LoggingLevel.Debug)]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // If the settings instance or any link in the chain is null, the ?? fallback passes
            // false.
            JournalEntriesUDFForm.DisableEditions(ProcessForceSettings.GetInstance()?.Instance?.UI?.JournalEntriesUDFForm ?? false);
        }
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntriesUDFForm.DisableEditions(ProcessForceSettings.GetInstance()?.Instance?.UI?.JournalEntriesUDFForm ?? false);
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntriesUDFForm.DisableEditions(ProcessForceSettings.GetInstance()?.Instance?.UI?.JournalEntriesUDFForm ?? false);
        }
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntriesUDFForm.DisableEditions(ProcessForceSettings.GetInstance()?.Instance?.UI?.JournalEntriesUDFForm ?? false);
        }
        /// <summary>
        /// As in every handler here, the flag is reread on each event.
        /// </summary>
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntriesUDFForm.DisableEditions(ProcessForceSettings.GetInstance()?.Instance?.UI?.JournalEntriesUDFForm ?? false);
        }
    }
}
