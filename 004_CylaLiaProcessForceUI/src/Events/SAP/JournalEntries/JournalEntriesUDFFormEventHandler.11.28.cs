/*
 * Handles print and right-click item events for the form type given to EnableEvent as "-392". Each
 * of the five overrides passes the form ID and the event by reference straight to the base
 * ApplicationItemEvent, so the handler behaves exactly like its base class.
 */
using CylaLia.Core.UI.Attributes;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, so changes the base call makes to it reach the caller;
        /// placing new logic before or after that call decides whether it sees them.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
