/*
 * Sets up the right-click context menu for forms whose TypeEx is DORBEFEN_PLCOPERDTLS by passing
 * the work to one ContextMenuManager, created once per initializer in the constructor and shared
 * by both hooks. Before the menu opens, the manager gets the form and event info and then
 * finalizes the menu. After it opens, only AfterRightClickEx runs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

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
            SAPbouiCOM.Form form;
            form = eventInfo.CurrentForm;
            // Without this check, right-clicks on other form types would reach the shared manager.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // This runs after BeforeRightClickEx, so the menu is finalized from whatever that
                // call prepared for this form.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form form;
            form = eventInfo.CurrentForm;
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
