/*
 * Builds the right-click menu for forms of type DORBEFEN_PLCOPERDTLS through one
 * ContextMenuManager that each handler instance creates. Before the menu opens, the manager's
 * before-click step runs and the menu is then finalized. After the click, the after-click step
 * runs.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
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
            SAPbouiCOM.Form Form = eventInfo.CurrentForm;
            // Any form whose TypeEx differs is ignored here, even if its event reaches this
            // handler.
            if (Form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // A null third argument is passed, and the menu is finalized only after this call.
                _contextMenuManager.BeforeRightClickEx(Form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(Form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form Form = eventInfo.CurrentForm;
            if (Form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(Form);
            }
        }
    }
}
