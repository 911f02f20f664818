/*
 * Binds an item-event handler to the form identifier passed to EnableEvent. Its five overrides
 * have empty bodies and never call the base class, so each of these events runs only through the
 * PostSharp Log aspect.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Events.Arguments.Adapters;
using CylaLia.ProcessForce.UI.ControllersHelpers.JournalEntries;
using CylaLia.ProcessForce.UI.Events.SAP.Combos;
using CylaLia.ProcessForce.UI.Events.SAP.PriceDiscount;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each Before and After hook is a separate override, so code added to one does not run in
        /// the other.
        /// </summary>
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
