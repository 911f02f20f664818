/*
 * Deletes a serial row from the "DORBEFEN_PReceiptSerSel" form when the custom delete entry of its
 * context menu is clicked. The row index comes from the static position that
 * PickReceiptSerialSelectorContextMenuInitializator records on right-click. The before-click
 * handler passes that index to PickReceiptHelper.DeleteSerialRow, and the after-click handler
 * resets it to -1 so that a later click cannot reuse a stale row.
 */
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
            try
            {
                // Only the UID registered by the initializator triggers the delete; other menu
                // entries pass through untouched.
                if (menuEvent.MenuUID == PickReceiptSerialSelectorContextMenuInitializator.delMenuUid)
                    PickReceiptHelper.DeleteSerialRow(menuEvent.CurrentForm, PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                PickReceiptSerialSelectorContextMenuInitializator.mxtMenuPosition = -1;
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
