/*
 * Builds the right-click menu for the vehicle inspection form. The constructor registers two
 * static string items at positions 1 and 2, and pairs each with a predicate that accepts only OK,
 * update and view modes. In the before event the manager prepares the menu, duplication entries
 * are added in OK or update mode, and then the menu is finalized. The after event hands control
 * back to the manager.
 */
using System;

using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Enums;

using VehicleInspectionUDO = CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;

using ContextMenuItem = CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItem;
using ContextMenuManager = CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager;
using ContextMenuType = CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuType;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    [EnableEvent("DORBEFEN_VehInsp")]
    partial class VehicleInspectionContextMenuInitializer : ApplicationRightClickEvent
    {
        static VehicleInspectionContextMenuInitializer()
        {
            // Runs once per type, before any instance exists, so Row starts at -1.
            Row = -1;
        }

        public VehicleInspectionContextMenuInitializer()
        {
            // The manager is created once per instance with false. The same two items are reused
            // for every right-click, and their predicates are re-evaluated each time.
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(AddActivity, AddActivity, ContextMenuType.String, CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItemType.Static, CanAddActivity), 1);
            _contextMenuManager.Add(new ContextMenuItem(ActivityReport, ActivityReport, ContextMenuType.String, CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuItemType.Static, IsActivityReportEnabled), 2);
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_VehInsp")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);
                // Duplication entries are added only in OK or update mode. They are registered on
                // the creation manager before FinalInitializeMenu runs, so they are part of the
                // finished menu.
                if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    Helpers.FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);

                }

                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_VehInsp")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
            }
        }

        private bool IsActivityReportEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Add mode and find mode fall through to false.
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;

        }
        private bool CanAddActivity(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }
    }
}
