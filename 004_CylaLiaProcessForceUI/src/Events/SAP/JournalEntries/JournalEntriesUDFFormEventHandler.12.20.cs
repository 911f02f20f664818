/*
 * Derives from ApplicationItemEvent, is tagged with EnableEvent("-392"), and overrides five print
 * and right-click callbacks. Each override only hands the form UID and the event, by reference, to
 * the base method and does nothing else, so the behaviour matches the base class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Application;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler: CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The event goes on by ref, so if the base method assigns a new event object, the caller
        /// sees it.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnRightClickAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Like the other overrides, this adds no work of its own before or after the base call.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
