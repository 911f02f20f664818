/*
 * Hooks the right-click context menu into a ContextMenuManager that each handler instance creates
 * for itself. Only forms whose TypeEx is DORBEFEN_PLCOPERDTLS are handled. Before the menu opens,
 * the manager first prepares entries from the form and event info and then finalizes the menu.
 * After the right-click, the manager gets its follow-up call, and every other form type is
 * ignored.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.DB;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.MenuEventHandle;
using System;
using CylaLia.BaseLayer.Core.Localization;
using CylaLia.Core.UI.UserForm;
using CylaLia.Core.UI.Extensions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [extreeme]
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer()
            : base()
        {
            _contextMenuManager = new
        ContextMenuManager(false);
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var oForm = eventInfo.CurrentForm;

            // String.Equals compares ordinally and case-sensitively, so a TypeEx differing only in
            // case is skipped, and a null TypeEx would throw.
            if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(oForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var oForm = eventInfo.CurrentForm;
            if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(oForm);
            }
        }
    }
}
