/*
 * Adds one context-menu entry to form type 140. The constructor registers a static string item at
 * position 0, and VehicalInspectionGuard decides whether it is shown. On each right-click the
 * manager prepares and finalizes the menu before the click and runs its after-click step
 * afterwards.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    [EnableEvent("140")]
    internal partial class DeliveryContextMenuInitializer : ApplicationRightClickEvent
    {
        public DeliveryContextMenuInitializer()
        {
            this._contextMenuManager = new ContextMenuManager(false);
            this._contextMenuManager.Add(new ContextMenuItem(CreateVehicleInspectionMenuUID, CreateVehicleInspectionMenuUID, ContextMenuType.String, ContextMenuItemType.Static, VehicalInspectionGuard, null), 0);
        }

        /// <summary>
        /// Returns false when the right-click is on item 38, so the entry is withheld there and
        /// offered everywhere else on the form.
        /// </summary>
        private bool VehicalInspectionGuard(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID != "38" && eventInfo.ItemUID != "38";
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The form-type check repeats the attribute's 140 filter, so other forms leave the
            // manager untouched.
            if (formTypeEx == "140")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "140")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                this._contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
