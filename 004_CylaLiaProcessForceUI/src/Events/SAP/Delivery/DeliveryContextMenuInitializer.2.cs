/*
 * Adds one static vehicle inspection entry to right-click menus on form type "140". The
 * constructor registers the entry with a guard. Each right click runs BeforeRightClickEx and then
 * FinalInitializeMenu on the manager before the menu opens, and AfterRightClickEx after the click
 * is handled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal partial class DeliveryContextMenuInitializer : ApplicationRightClickEvent
    {
        public DeliveryContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(CreateVehicleInspectionMenuUID, CreateVehicleInspectionMenuUID, ContextMenuType.String, ContextMenuItemType.Static, VehicalInspectionGuard, null), 0);
        }

        /// <summary>
        /// Returns false only when the right-clicked item has UID "38".
        /// </summary>
        private bool VehicalInspectionGuard(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID != "38" && eventInfo.ItemUID != "38";
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Events from other form types are ignored here and in the after handler.
            if (formTypeEx == "140")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "140")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
