/*
 * Sets up the right-click menu for one form type. The constructor registers a separator, a batch
 * report entry and an opening and closing remarks entry with a shared manager, and gives each
 * entry a condition method. Each right-click passes the clicked form to that manager, once before
 * the click and once after it. Both conditions depend only on the form's current mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.Models.BatchFlow;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Models.QualityControl;
using CylaLia.Core.UI.Events.ApplicationEventsEnabler;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Reporting;
using CylaLia.ProcessForce.UI.BaseForms;
using CylaLia.ProcessForce.UI.Forms.QualityControl.QualityControlTest.Base;
using CylaLia.ProcessForce.Models.ViewManager;
using CylaLia.ProcessForce.UI.Forms.Managers;
using CylaLia.Core.UI.Enum;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.ExtensionMethods;
using ContextMenuManager = CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    /// <summary>
    /// Only right-clicks on forms of type DORBEFEN_QCPool reach this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_QCPool")]
    class QualityControlTestPoolContextMenuInitializer : ApplicationRightClickEvent
    {
        public QualityControlTestPoolContextMenuInitializer()
        {
            // The manager and its entries are built once per handler instance and reused on every
            // right-click that reaches this handler.
            _contextMenuManager = new ContextMenuManager(false);
            // The separator uses the same condition as the remarks entry, so both appear or hide
            // together.
            _contextMenuManager.Add(new ContextMenuItem("", "", ContextMenuType.Separator, ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks), 2);
            // The same value is passed for both of the first two arguments, unlike the remarks
            // entry, which gets a separate second value.
            _contextMenuManager.Add(new ContextMenuItem(BatchReport, BatchReport, ContextMenuType.String, ContextMenuItemType.Static, IsBatchReportEnabled), 2);
            _contextMenuManager.Add(new ContextMenuItem(OpeningAndClosingRemarks, "DORBEFEN_OpnAndClsRemarks", ContextMenuType.String, ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks), 3);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The before-click call must run ahead of the final initialization on the same form;
            // the third argument is passed as null here.
            _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);
            _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The after-click pass uses the same shared manager as the before-click pass.
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }

        private bool CanShowOpeningAndClosingRemarks(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Only OK, update and view modes return true, so a form in add or find mode hides the
            // remarks entry and its separator.
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }

        private bool IsBatchReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // This applies the same mode rule as the remarks condition.
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;
        }

    }
}
