/*
 * Builds the right-click menu for forms of type DORBEFEN_PLCOPERDTLS and passes all menu work to
 * one ContextMenuManager per handler instance. The before-hook prepares, then finalizes, the menu;
 * the after-hook calls the manager again.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Constants;
    using CylaLia.ProcessForce.UI;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using SAPbouiCOM;

    /// <summary>
    /// The form type here and in both TypeEx checks below is the same string, so they must change
    /// together.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer() : base()
        {
            // The manager field is inherited and is reused for every right-click.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oForm = eventInfo.CurrentForm;

            if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // The menu is prepared from the click info before it is finalized on the same
                // form.
                _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(oForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oForm = eventInfo.CurrentForm;

            if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(oForm);
            }
        }
    }
}
