/*
 * Handles context-menu clicks on the serial selector form: the delete entry removes the grid row
 * recorded by the right-click handler, and after any click that recorded row is reset to -1.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptSelectors.Serials
{
    [EnableEvent("DORBEFEN_PReceiptSerSel")]
    internal class PickReceiptSerialSelectorContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only the delete entry acts here; any other menu click still reaches the after
            // handler, which clears the stored row.
            if (menuEvent.MenuUID == PickReceiptSerialSelectorContextMenuInitializator.delMenuUid)
            {
                PickReceiptHelper.DeleteSerialRow(menuEvent.CurrentForm, PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition);
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition = -1;
        }
    }
}
