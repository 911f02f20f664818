/*
 * Sets up the right-click menu for the DORBEFEN_PLCOPERDTLS form through one context menu manager,
 * created with the handler. Before the menu opens, the manager runs its before-step and then
 * finalizes the menu; after the click, it runs its after-step.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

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
            Form form = eventInfo.CurrentForm;
            // Any form whose TypeEx differs from the type in the EnableEvent attribute is ignored.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // Finalizing follows the before-step on the same form.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
