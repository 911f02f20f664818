/*
 * Adds two static entries to the right-click menu of form type "60100", each enabled only while
 * that form's OHEM data source holds an empID above zero. The constructor registers both entries
 * with one context menu manager, and that manager is used again in the before and after
 * right-click handlers. Before the menu opens, the handler passes the current form to the manager
 * and then finalizes the menu; after the click, it hands the form back to the manager.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.EmployeeMasterData
{
    using API.Core;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("60100")]
    internal partial class EmployeeMasterDataContextMenuInitializer : ApplicationRightClickEvent
    {
        public EmployeeMasterDataContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            // IsEnabled is passed as the enable check for each entry, and the trailing numbers 1
            // and 2 set the entry order.
            _contextMenuManager.Add(new ContextMenuItem("EmpCal", "DORBEFEN_EmployeeCalendar_MenuCaption", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled, null), 1);
            _contextMenuManager.Add(new ContextMenuItem("EmpCalVw", "DORBEFEN_EmployeeCalendarView_MenuCaption", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled, null), 2);
        }

        private bool IsEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Other form types get false here, before their data sources are read.
            if (form.TypeEx != "60100")
            {
                return false;
            }
            try
            {
                // Only the first row's empID is read: "15" gives true, and "0" gives false. A
                // value that cannot convert throws, and the catch turns that into false.
                if (System.Convert.ToInt32(form.DataSources.DBDataSources.Item("OHEM").GetValue("empID", 0)) > 0)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

#pragma warning disable Min0000 // Type is missing description


            if (formTypeEx == "60100")
            {
                var form = eventInfo.CurrentForm;
                // The form is passed to the manager with the event info, and then the menu is
                // finalized.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
#pragma warning restore Min0000 // Type is missing description
        }
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

#pragma warning disable Min0000 // Type is missing description


            // Uses the same form-type filter as the before handler.
            if (formTypeEx == "60100")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
#pragma warning restore Min0000 // Type is missing description
        }
    }
}
