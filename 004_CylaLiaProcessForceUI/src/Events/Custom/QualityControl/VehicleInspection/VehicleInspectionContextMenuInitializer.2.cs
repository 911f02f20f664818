/*
 * Builds the right-click menu for the DORBEFEN_VehInsp form. The constructor registers two static
 * string items with a ContextMenuManager, and each item has a predicate that decides when it is
 * enabled. Before the right-click, the manager prepares the menu for the current form, a duplicate
 * entry may be added, and the menu is then finalized. After the right-click, the form is passed
 * back to the manager. Both handlers act only when the form type matches.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection {
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using PostSharp.Patterns.Diagnostics;
    using SAPbobsCOM;
    using SAPbouiCOM;

    /// <summary>
    /// Handles right-click events only for the "DORBEFEN_VehInsp" form type; the event handlers repeat
    /// the same form-type check.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInsp")]
    internal partial class VehicleInspectionContextMenuInitializer : ApplicationRightClickEvent {
        /// <summary>
        /// Sets the shared Row to -1 once, before the first instance is created.
        /// </summary>
        static VehicleInspectionContextMenuInitializer() {
            Row = -1;
        }

        public VehicleInspectionContextMenuInitializer() {
            _contextMenuManager = new ContextMenuManager(false);

            // The items go in at positions 1 and 2 and share the same mode rule, so both
            // predicates return true in OK, Update and View modes and false in any other mode.
            _contextMenuManager.Add(new ContextMenuItem(this.AddActivity, this.AddActivity, ContextMenuType.String,
                    ContextMenuItemType.Static, this.CanAddActivity, null), 1);
            _contextMenuManager.Add(new ContextMenuItem(this.ActivityReport, this.ActivityReport, ContextMenuType.String,
                    ContextMenuItemType.Static, IsActivityReportEnabled, null), 2);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {
            if (formTypeEx == "DORBEFEN_VehInsp") {
                var Form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);

                //Duplicate Inspection
                if (Form.Mode == BoFormMode.fm_OK_MODE || Form.Mode == BoFormMode.fm_UPDATE_MODE)
                    FormDataDuplicator.InitializeEx(Form, _contextMenuManager.CreationManager);
                // Finalizing runs last so that the duplicate entry, which is added only in OK or
                // Update mode and not in View mode, is included in the built menu.
                _contextMenuManager.FinalInitializeMenu(Form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {
            if (formTypeEx == "DORBEFEN_VehInsp") {
                var Form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
            }
        }

        private bool IsActivityReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo) {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE) {
                return true;
            }
            return false;
        }

        private bool CanAddActivity(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo) {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE) {
                return true;
            }
            return false;
        }
    }
}
