/*
 * Adds one dynamic context menu entry to the pick order batch selector form and runs it through
 * the right-click cycle. The entry shows only on the two batch grids. Its UID carries the form and
 * the clicked row, which the menu click handler parses back out. Before the menu opens, the
 * manager builds and finalizes it, and after the click it runs its post-click step.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers.Classes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.BusinessLogic.DataModel;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    class PickOrderBatchSelectorContextMenuInitializer : ApplicationRightClickEvent
    {
        public PickOrderBatchSelectorContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(OpenPickOrdersReportForBatch, OpenPickOrdersReportForBatch, ContextMenuType.String, ContextMenuItemType.Dynamic,
               IsPOReportEnabled,
               GetPOReportUID), 0);
        }

        private bool IsPOReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Limits the entry to the two grids whose rows the click handler reads.
            return eventInfo.ItemUID == "grdBatches" || eventInfo.ItemUID == "grdBtch";
        }

        private string GetPOReportUID(Form form, PContextMenuInfo eventInfo)
        {
            // For form F1 and row 3, this gives the constant followed by |F1|3, so the row is
            // always the last '|' segment.
            return string.Format("{0}|{1}|{2}", OpenPickOrdersReportForBatch, eventInfo.FormUID, eventInfo.Row);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Checks the form type so that the manager is driven only for the batch selector form.
            if (formTypeEx == "DORBEFEN_POrdBtchSel")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_POrdBtchSel")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
