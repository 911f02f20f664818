/*
 * Handles five item events for one form type: got focus before, grid sort before and after, and
 * item pressed before and after. Each override sets the shared _PauseBubbleEvents field from the
 * event's FormTypeEx, then passes the event to the ApplicationItemEvent base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Additional.Arguments;
using CylaLia.Core.Com;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.EventFilter;
using CylaLia.ProcessForce.UI.Handlers;
using CylaLia.ProcessForce.UI.Controls.UDF;
using CylaLia.ProcessForce.Database.SystemInfoData;
using CylaLia.ProcessForce.UI.FormsData.UDF;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute's form type string is the same value every override compares FormTypeEx
    /// against.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is reassigned on each call, so an event from any other form type sets it to
            // false rather than leaving an earlier true. It is set before the base call runs.
            _PauseBubbleEvents = itemEvent.FormTypeEx == "-392";

            base.OnGotFocusBefore(FormUID, ref itemEvent);
        }
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The after phase of a grid sort uses the same check.
            _PauseBubbleEvents = itemEvent.FormTypeEx == "-392";

            base.OnGridSortAfter(FormUID, ref itemEvent);
        }


        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            _PauseBubbleEvents = itemEvent.FormTypeEx == "-392";

            base.OnGridSortBefore(FormUID, ref itemEvent);
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            _PauseBubbleEvents = itemEvent.FormTypeEx == "-392";

            base.OnItemPressedAfter(FormUID, ref itemEvent);
        }
        /// <summary>
        /// The item-pressed before phase repeats the assignment, and the event is still passed to
        /// the base handler by ref.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            _PauseBubbleEvents = itemEvent.FormTypeEx == "-392";

            base.OnItemPressedBefore(FormUID, ref itemEvent);
        }
    }
}
