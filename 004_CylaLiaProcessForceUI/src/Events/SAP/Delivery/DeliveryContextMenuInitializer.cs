/*
 * Builds the delivery form's right-click menu with one vehicle-inspection entry. The constructor
 * registers that entry once with a ContextMenuManager. On each right click on form type 140, the
 * manager prepares and finalizes the menu before it shows and tidies up after. A guard is handed
 * to the manager with the entry, and a click on the entry is handled by the delivery context menu
 * handler.
 */
using System;

using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

using SAPbouiCOM;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    internal partial class DeliveryContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// One manager serves both right-click phases, so the after step works on the same state
        /// the before step set up.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        // The entry the delivery's context menu handler answers.
        public const string CreateVehicleInspectionMenuUID = "DORBEFEN_Delivery_CreateVehicleInspectionMenu";
        public DeliveryContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
			// The UID is given as both the entry's identifier and its text, and the guard is
			// passed along so the manager can consult it.
			_contextMenuManager.Add(new ContextMenuItem(CreateVehicleInspectionMenuUID,
                CreateVehicleInspectionMenuUID,
                ContextMenuType.String,
                ContextMenuItemType.Static, VehicalInspectionGuard, null), 0);
		}

		/// <summary>
		/// Returns false only when the clicked item's UID is "38", and true for any other item,
		/// including an empty UID.
		/// </summary>
		private bool VehicalInspectionGuard(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
		{
			return eventInfo.ItemUID != "38" &&
					   eventInfo.ItemUID != "38";
		}

		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo,
            bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
                if (formTypeEx == "140")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                    // Finalizing comes after BeforeRightClickEx on the same form, so the menu is
                    // completed from what that call prepared.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "140")
                {
                    var form = eventInfo.CurrentForm;
                    // Clean-up runs only for form type 140, matching the before step.
                    _contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }
    }
}
