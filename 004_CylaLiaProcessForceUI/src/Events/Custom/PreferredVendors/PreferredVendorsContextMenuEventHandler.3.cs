/*
 * Handles context-menu clicks on the preferred vendors form. Before a click, menu 1283 is
 * cancelled. After a click, MatrixContextMenuManager classifies the event and either adds or
 * deletes a matrix row through a new preferred vendors document, then disposes the context menu.
 * Other events pass through unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    class PreferredVendorsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // SetBubbleEvent(false) stops menu 1283 from running its default action on this form.
            if (menuEvent.MenuUID == "1283")
            {
                SetBubbleEvent(false);
                return;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // The context menu is disposed after add and after delete; events of any other
                // type leave it in place.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
        }
    }
}
