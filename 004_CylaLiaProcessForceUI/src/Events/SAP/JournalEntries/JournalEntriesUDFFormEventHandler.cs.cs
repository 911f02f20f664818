/*
 * Registers an item-event handler for the form identified by "-392" through the EnableEvent
 * attribute. Every override here has an empty body, so data-source-load, double-click and
 * edit-report events on that form pass through with no added work.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Journals;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.Validators;
using System.Runtime.Remoting.Messaging;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event arrives by ref, and because nothing assigns to it here, it goes on exactly as
        /// it was raised.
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

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
