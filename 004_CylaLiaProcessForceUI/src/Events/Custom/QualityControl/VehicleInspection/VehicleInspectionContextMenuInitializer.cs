/*
 * Handles right-click events for forms of type "DORBEFEN_VehInsp" and skips any other form type.
 * The constructor registers two static text menu entries in positions 1 and 2, each switched on by
 * a mode check. Before the menu opens, the shared context menu manager prepares, duplication setup
 * is added for saved records, and the menu is then finalized. After the click, handling passes to
 * the same manager.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    internal partial class VehicleInspectionContextMenuInitializer : ApplicationRightClickEvent
    {
        static VehicleInspectionContextMenuInitializer()
        {
            // Runs once for the type, before the first instance is built, so Row starts at -1.
            Row = -1;
        }

        public VehicleInspectionContextMenuInitializer()
        {
            this._contextMenuManager = new ContextMenuManager(false);
            // Each entry uses one value for both of its first two arguments, the trailing number
            // sets its position, and no menu uid callback is given.
            this._contextMenuManager.Add(new ContextMenuItem(AddActivity, AddActivity, ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.CanAddActivity), (ContextMenuItem.GetMenuItemUidDelegate)null), 1);
            this._contextMenuManager.Add(new ContextMenuItem(ActivityReport, ActivityReport, ContextMenuType.String, ContextMenuItemType.Static, new ContextMenuItem.IsEnabledDelegate(this.IsActivityReportEnabled), (ContextMenuItem.GetMenuItemUidDelegate)null), 2);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "DORBEFEN_VehInsp")
                return;
            var form = eventInfo.CurrentForm;
            this._contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);

            // Duplication setup runs only in OK or update mode and is skipped in any other mode,
            // for example add or find.
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                FormDataDuplicator.InitializeEx(form, this._contextMenuManager.CreationManager);

            // Runs last, after the manager's pre-click step and the optional duplicator setup.
            this._contextMenuManager.FinalInitializeMenu(form);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx != "DORBEFEN_VehInsp")
                return;
            var form = eventInfo.CurrentForm;
            this._contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }

        private bool IsActivityReportEnabled(Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // True in OK, update and view mode; any other mode, for example add, gives false.
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE ||form.Mode== BoFormMode.fm_VIEW_MODE)
                return true;
            return false;
        }

        private bool CanAddActivity(Form form, ref CylaLia.ProcessForce.API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Uses the same three modes as the activity report check, so both entries are enabled
            // or disabled together.
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
                return true;
            return false;
        }
    }
}
