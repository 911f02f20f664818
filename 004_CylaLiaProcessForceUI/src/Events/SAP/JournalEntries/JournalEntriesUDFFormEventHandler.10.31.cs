/*
 * Handles item events for the class marked by the EnableEvent attribute value. Each of the five
 * overrides only forwards its form ID and event to the matching ApplicationItemEvent method, so
 * the behavior is the same as the base class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The event is passed on by ref, so if the base method replaces itemEvent, the caller
            // sees the new object.
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMenuClickBefore(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }
    }
}
