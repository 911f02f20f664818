using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderSelector.Batches
{
    [EnableEvent("DORBEFEN_POrdBtchSel")]
    class PickOrderBatchSelectorContextMenuInitializer : ApplicationRightClickEvent
    {
        private Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        private const string OpenPickOrdersReportForBatch = "DORBEFEN_OpenPickOrderBatchReport";
        public PickOrderBatchSelectorContextMenuInitializer()
        {

            // One manager instance is shared across all right-clicks; the entry is Dynamic, so its
            // enabled state and UID are recomputed per click.
            _contextMenuManager = new Helpers.ContextMenu.ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(OpenPickOrdersReportForBatch, OpenPickOrdersReportForBatch, ContextMenuType.String, ContextMenuItemType.Dynamic, new ContextMenuItem.IsEnabledDelegate(IsPOReportEnabled), new ContextMenuItem.GetMenuItemUidDelegate(GetPOReportUID)));
        }

        /// <summary>
        /// check if Pick Order Report should be enabled
        /// </summary>
        /// <param name="form"></param>
        /// <param name="udo"></param>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        private bool IsPOReportEnabled(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // The entry is offered only when the right-click lands on one of the two batch grids,
            // "grdBatches" or "grdBtch"; any other item on the form gets no report entry.
            return eventInfo.ItemUID == "grdBatches" || eventInfo.ItemUID == "grdBtch";
        }

        /// <summary>
        /// compose UID for Pick Order Report
        /// </summary>
        /// <param name="form"></param>
        /// <param name="eventInfo"></param>
        /// <returns></returns>
        private string GetPOReportUID(Form form, PContextMenuInfo eventInfo)
        {
            // The UID carries the form UID and clicked row, so each row's menu entry is distinct;
            // for row 3 the UID reads "<item>|<form UID>|3".
            return $"{OpenPickOrdersReportForBatch}|{eventInfo.FormUID}|{eventInfo.Row}";
        }
        /// <summary>
        /// ovverride of the base method onRightClickBefore for initialize context menu, add proper item and handle event
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <param name="BubbleEvent"></param>
        /// <param name="formTypeEx"></param>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The event attribute already names this form type, but the check keeps the menu off
            // any other form that raises the event.
            if (formTypeEx == "DORBEFEN_POrdBtchSel")
            {
                Form currentForm = eventInfo.CurrentForm;
                // Entries must be evaluated against the clicked form before FinalInitializeMenu
                // builds the menu, so this order is kept.
                _contextMenuManager.BeforeRightClickEx(currentForm, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(currentForm);
            }
        }

        /// <summary>
        /// ovverride of the base method onRightClickAfter for context menu initialize
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <param name="BubbleEvent"></param>
        /// <param name="formTypeEx"></param>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_POrdBtchSel")
            {
                Form currentForm = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(currentForm);
            }
        }
    }
}
