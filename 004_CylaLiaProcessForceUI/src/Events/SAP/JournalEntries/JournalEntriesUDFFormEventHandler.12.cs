/*
 * Registers an item-event handler for the form code given in EnableEvent, overriding the print,
 * print-data and right-click callbacks with empty bodies that never call the base implementation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.JournalEntries;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// The print and right-click overrides leave itemEvent untouched even though they receive
        /// it by ref.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {


        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
