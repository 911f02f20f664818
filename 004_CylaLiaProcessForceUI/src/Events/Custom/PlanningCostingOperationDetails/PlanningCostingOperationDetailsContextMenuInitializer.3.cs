/*
 * Drives the context menu of the DORBEFEN_PLCOPERDTLS form through one ContextMenuManager: before
 * a right-click it prepares and then finalizes the menu, and after the click it runs the manager's
 * after-step on the same form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Each initializer instance creates its own manager, which both right-click hooks reuse.
        /// </summary>
        public PlanningCostingOperationDetailsContextMenuInitializer()
            => _contextMenuManager = new ContextMenuManager(false);

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            // Forms of any other type are skipped, so these hooks hand only this form to the
            // manager.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
                _contextMenuManager.AfterRightClickEx(form);
        }
    }
}
