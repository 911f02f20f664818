/*
 * Adds a dynamic context-menu entry for opening a pick orders report for a batch on the pick order
 * batch selector form. The constructor registers the entry once with a non-temporary menu manager
 * held by the instance. Before each right-click, the manager evaluates the entry against the
 * clicked item and initializes the menu. After the click, it handles the follow-up. Both handlers
 * ignore other form types.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Native.Wrappers.Chooser;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UserManagement;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Timers;


namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    partial class PickOrderBatchSelectorContextMenuInitializer : ApplicationRightClickEvent
    {
        public PickOrderBatchSelectorContextMenuInitializer()
        {

            // Both right-click handlers reuse this one manager, so it is built once here rather
            // than per click.
            _contextMenuManager = new ContextMenuManager(isTemporary: false);
            _contextMenuManager.Add(new ContextMenuItem(OpenPickOrdersReportForBatch, OpenPickOrdersReportForBatch, ContextMenuType.String, ContextMenuItemType.Dynamic, IsEnabled: this.IsPOReportEnabled, GetMenuItemUid: this.GetPOReportUID));
        }



        private bool IsPOReportEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // The entry is enabled only when the click lands on one of the two batch grids. A
            // click on any other item disables it.
            return (eventInfo.ItemUID == "grdBatches" || eventInfo.ItemUID == "grdBtch");
        }

        private string GetPOReportUID(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            // Adding the form UID and row makes the menu UID unique per form and row. For example,
            // form F1, row 3 gives the constant followed by |F1|3.
            return $"{OpenPickOrdersReportForBatch}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx != "DORBEFEN_POrdBtchSel")
                    return;
                var form = eventInfo.CurrentForm;
                // The entries are evaluated against this click first, and then the menu is
                // finalized for the form.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                _contextMenuManager.FinalInitializeMenu(form);

            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx != "DORBEFEN_POrdBtchSel")
                    return;
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
