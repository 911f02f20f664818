/*
 * Adds the receive-scan menu entry to the right-click menu of form type "940" before that menu
 * opens, and does nothing after the click.
 */
using CylaLia.ProcessForce.Menu;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Menus.SAP.InventoryDocument;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryDocument
{
    class InventoryDocumentContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// PostSharp logging is switched off for this empty constructor.
        /// </summary>
        [Log(AttributeExclude = true)]
        public InventoryDocumentContextMenuInitializer()
        {
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form type must match exactly; any other form type leaves the menu unchanged.
            if (eventInfo.FormType == "940")
                eventInfo.AddMenu(new ReceiveScanMenu().MenuInfo, false);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
