/*
 * Builds the QC test pool form's right-click menu once, in the constructor, and passes every
 * right-click on that form to a shared ContextMenuManager. Three items are registered: a
 * separator, a batch report entry and an opening/closing remarks entry. Each item carries a
 * predicate that checks the form mode. Before the menu opens, the manager prepares the items for
 * this click and then finalizes the menu; after the click it runs its after-click handling.
 */
using System;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Utils.SBO;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Native;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.GUIDs;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// The one manager instance and its items persist for the handler's lifetime; items are not
        /// re-registered per click.
        /// </summary>
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public QualityControlTestPoolContextMenuInitializer() : base()
        {
            _contextMenuManager = new CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager(false);
            // The separator shares the remarks predicate, so it follows the same form-mode rule as
            // the remarks entry.
            Helpers.ContextMenu.ContextMenuItem separatorMenuItem = new Helpers.ContextMenu.ContextMenuItem("", "", ContextMenuType.Separator, ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks);
            // The separator and the batch report entry are both registered with 2 and the remarks
            // entry with 3.
            _contextMenuManager.Add(separatorMenuItem, 2);
            ContextMenuItem openCheckListMenuItem = new ContextMenuItem(BatchReport,
               BatchReport, ContextMenuType.String, ContextMenuItemType.Static, IsBatchReportEnabled);
            _contextMenuManager.Add(openCheckListMenuItem, 2);

            ContextMenuItem openingAndClosingRemarksMenuItem = new ContextMenuItem(OpeningAndClosingRemarks,
               "DORBEFEN_OpnAndClsRemarks", ContextMenuType.String, ContextMenuItemType.Static, CanShowOpeningAndClosingRemarks);
            _contextMenuManager.Add(openingAndClosingRemarksMenuItem, 3);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // BeforeRightClickEx runs before FinalInitializeMenu, so finalization works on the
            // state prepared for this click.
            _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo);
            _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);

        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
        /// <summary>
        /// Returns true only in OK, update or view mode, that is, when the form shows an existing
        /// pool. It returns false in any other mode, such as add or find.
        /// </summary>
        private bool CanShowOpeningAndClosingRemarks(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }

            return false;

        }
        /// <summary>
        /// Applies the same mode rule as the remarks predicate, but as its own method, so the batch
        /// report rule can change independently.
        /// </summary>
        private bool IsBatchReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE || form.Mode == BoFormMode.fm_VIEW_MODE)
            {
                return true;
            }
            return false;

        }
    }
}
