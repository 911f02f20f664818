/*
 * Adds two static context-menu entries to form type 60100: EmpCal first and EmpCalVw second. Both
 * share one enable check. Each right-click on that form passes through a shared
 * ContextMenuManager: before the click, the menu is prepared and finalised; after it,
 * AfterRightClickEx runs. The handler in this folder reacts to clicks on these two entries.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    class EmployeeMasterDataContextMenuInitializer : ApplicationRightClickEvent
    {
        public EmployeeMasterDataContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem("EmpCal", "DORBEFEN_EmployeeCalendar_MenuCaption", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled, null), 1);
            _contextMenuManager.Add(new ContextMenuItem("EmpCalVw", "DORBEFEN_EmployeeCalendarView_MenuCaption", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled, null), 2);
        }

        /// <summary>
        /// Enables the entries only on form 60100 when row 0 of OHEM holds a positive employee id.
        /// An id of zero, or a value that fails conversion and throws, gives false.
        /// </summary>
        private bool IsEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {

            if (form.TypeEx != "60100") return false;
            try
            {

                int empId = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                if (empId > 0)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "60100")
            {
                Form _Form = eventInfo.CurrentForm;
                // BeforeRightClickEx must run before FinalInitializeMenu, because finalisation
                // works on the menu that this call has prepared.
                _contextMenuManager.BeforeRightClickEx(_Form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(_Form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "60100")
            {
                Form _Form = eventInfo.CurrentForm;
                // Runs only for form 60100, matching the before-click branch.
                _contextMenuManager.AfterRightClickEx(_Form);
            }
        }
    }
}
