/*
 * Registers the two calendar entries, "EmpCal" and "EmpCalVw", with a context-menu manager, which
 * then handles them on every right click on forms of type "60100". Before the click, the manager
 * evaluates the entries and finalizes the menu; after it, AfterRightClickEx runs. Each entry is
 * enabled through IsEnabled, which requires the form type and a positive empID. The menu UIDs
 * registered here are the ones EmployeeMasterDataContextMenuEventHandler compares against.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    [EnableEvent("60100")]
    class EmployeeMasterDataContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Built once in the constructor and reused for every right click this instance handles.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public EmployeeMasterDataContextMenuInitializer()
        {
            _contextMenuManager = new CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager(false);

            // "EmpCal" and "EmpCalVw" must stay identical to the MenuUID values checked by the
            // menu click handler, or clicks will do nothing.
            _contextMenuManager.Add(new ContextMenuItem("EmpCal", "DORBEFEN_EmployeeCalendar_MenuCaption",
                                       CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuType.String, CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItemType.Static,
                                       IsEnabled), 1);
            _contextMenuManager.Add(new ContextMenuItem("EmpCalVw", "DORBEFEN_EmployeeCalendarView_MenuCaption",
                                       CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuType.String, CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItemType.Static,
                                       IsEnabled), 2);
        }

        /// <summary>
        /// Returns true only for form type "60100" with an empID above zero; for example, a blank
        /// empID makes Convert.ToInt32 throw, the catch returns false, and the entries are
        /// disabled.
        /// </summary>
        private bool IsEnabled(Form form, ref IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.TypeEx != "60100")
                return false;
            try
            {
                var uid = Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0));
                if (uid > 0)
                {
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // formTypeEx is checked again here even though the class is already bound to "60100".
            if (formTypeEx == "60100")
            {
                Form form = eventInfo.CurrentForm;
                // BeforeRightClickEx runs before FinalInitializeMenu on the same form; null is
                // passed for the third argument.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "60100")
            {
                Form form = eventInfo.CurrentForm;
                // Hands the form back to the manager once the right click has been processed.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
