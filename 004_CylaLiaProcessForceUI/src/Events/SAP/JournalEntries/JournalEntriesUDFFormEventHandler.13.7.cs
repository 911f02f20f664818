/*
 * Handles item events for the form registered through EnableEvent. It overrides the print,
 * print-data and right-click callbacks of ApplicationItemEvent with empty bodies that do not call
 * the base versions.
 */
using CylaLia.ProcessForce.Forms.SAP.JournalEntries;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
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

        /// <summary>
        /// itemEvent is passed by reference, so code added here could replace the event object that
        /// the caller sees.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }
    }
}
