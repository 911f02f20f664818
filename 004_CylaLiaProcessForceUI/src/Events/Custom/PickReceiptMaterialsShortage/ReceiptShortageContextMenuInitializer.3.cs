/*
 * Adds a details entry to the right-click menu of the DORBEFEN_ReceiptShortage form and records
 * which grid row was clicked. A single ContextMenuManager, built once with the one menu item, is
 * shared by both right-click callbacks. Before the menu opens it is prepared for the current form.
 * After the click, the row number is stored in FormDataHolder, where the menu-click handler reads
 * it back.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceiptMaterialsShortage
{
    [EnableEvent("DORBEFEN_ReceiptShortage")]
    class ReceiptShortageContextMenuInitializer : ApplicationRightClickEvent
    {
        public ReceiptShortageContextMenuInitializer()
        {
            // Each right-click reuses this one manager and its item rather than rebuilding them.
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(ReceiptShortageDetailsMenuUID, ReceiptShortageDetailsMenuUID, ContextMenuType.String, ContextMenuItemType.Static, ItemChosen));
        }

        private bool ItemChosen(SAPbouiCOM.Form form, ref IUDOBean udo, Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return true;
        }

        public override void OnRightClickBefore(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ReceiptShortage")
            {
                // Runs only for the matching form type. The menu is prepared and then finalized in
                // that order on each right-click.
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo);
                _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
            }
        }

        public override void OnRightClickAfter(ref Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_ReceiptShortage")
            {
                // The menu-click handler gets no row of its own, so it reads this stored row to
                // pick the ItemCode.
                FormDataHolder.SetResource("DORBEFEN_ReceiptShortage", "rowNumber", eventInfo.Row);
                _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
            }
        }
    }
}
