/*
 * Overrides before and after handlers for data-source load, double-click and edit-report item
 * events for the event source named in the EnableEvent attribute. Each body is empty, so these
 * events get only the call logging that PostSharp's Log aspect adds.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.ItemDescription;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.PageNavigation;
using CylaLia.Core.UI.CustomControls.MessageBoxes;
using CylaLia.Core.UI.Menues;
using CylaLia.ProcessForce.UI.ItemDescriptions;
using CylaLia.ProcessForce.UI.Menues;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute's string value is what links this class to its events; keep it unchanged.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
