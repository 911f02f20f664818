/*
 * Sets up the context menu on right click for forms whose TypeEx is DORBEFEN_PLCOPERDTLS. Before
 * the click, one ContextMenuManager prepares and then finalizes the menu for the current form.
 * After the click, the same manager gets a follow-up call. Forms of any other type are left alone
 * in both steps.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    [Log]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            // One manager is created per instance and reused by both the before and after
            // handlers.
            this._contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oForm = eventInfo.CurrentForm;
            // The TypeEx check is exact and case-sensitive; any other form skips the menu work.
            if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // Null is passed as the third argument, and the form is finalized only after this
                // preparation step.
                this._contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);
                this._contextMenuManager.FinalInitializeMenu(oForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oForm = eventInfo.CurrentForm;
            if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                this._contextMenuManager.AfterRightClickEx(oForm);
            }
        }
    }
}
