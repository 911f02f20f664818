/*
 * Hooks the print, print-data and right-click events, before and after, for the form named in the
 * attribute, and passes each one straight to the ApplicationItemEvent base handler without adding
 * logic.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Application;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Localization;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The base call keeps the base class's own handling; code placed ahead of it runs before
        /// that handling, and code after it sees its results.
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

        /// <summary>
        /// Both right-click hooks only forward to the base, the same as the print hooks.
        /// </summary>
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
