/*
 * Handles right clicks on forms whose TypeEx is DORBEFEN_PLCOPERDTLS by handing the menu work to
 * one ContextMenuManager, which is created in the constructor and reused for both the before and
 * after steps.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.Utils;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            // This is an ordinal, case-sensitive match, so right clicks on any other form type
            // leave the menu untouched.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // Menu items are prepared first, with null as the third argument, and then
                // FinalInitializeMenu completes the menu.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // Only the after step runs here, on the same manager instance the before step
                // used.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
