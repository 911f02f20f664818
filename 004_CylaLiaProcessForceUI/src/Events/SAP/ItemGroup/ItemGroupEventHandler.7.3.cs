/*
 * Declares a handler, enabled through the "63" attribute, whose picker-click and grid-sort
 * before-hooks just forward to the base class, keeping its behavior.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Passing itemEvent by ref lets any change the base makes reach the caller.
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortBefore(FormUID, ref itemEvent);
        }
    }
}
