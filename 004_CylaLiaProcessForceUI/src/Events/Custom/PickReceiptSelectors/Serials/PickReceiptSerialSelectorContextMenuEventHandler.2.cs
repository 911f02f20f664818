/*
 * Deletes a serial row from the pick receipt serial selector when its delete context-menu entry is
 * clicked. Before the click, it deletes the row recorded by the right-click handler. After the
 * click, it clears that shared row index.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials

{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    internal class PickReceiptSerialSelectorContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == PickReceiptSerialSelectorContextMenuInitializator.delMenuUid)
            {
                PickReceiptHelper.DeleteSerialRow(menuEvent.CurrentForm, PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition);
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The index is cleared after every menu click, not only delete, so a later click
            // cannot act on an old row.
            PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition = -1;
        }
    }
}
