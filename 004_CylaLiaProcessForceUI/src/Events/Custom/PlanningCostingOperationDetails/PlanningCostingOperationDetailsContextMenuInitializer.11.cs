/*
 * Prepares the right-click menu for forms whose TypeEx equals the catalogue name, passing the work
 * to one ContextMenuManager that each handler instance creates in its constructor. Before the menu
 * opens, the manager sets up entries for the form and then finalizes the menu. After it opens, the
 * manager does its follow-up work. Both hooks ignore forms of any other type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [EnableEvent(catalogueName)]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        private const string catalogueName = "DORBEFEN_PLCOPERDTLS";

        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        #region EventHandler
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var oForm = eventInfo.CurrentForm;
            // Equals is ordinal and case-sensitive, so only an exact TypeEx match goes on.
            if (oForm.TypeEx.Equals(catalogueName))
            {
                _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);

                // Runs only after BeforeRightClickEx on the same form.
                _contextMenuManager.FinalInitializeMenu(oForm);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var oForm = eventInfo.CurrentForm;
            if (oForm.TypeEx.Equals(catalogueName))
            {
                _contextMenuManager.AfterRightClickEx(oForm);
            }
        }
        #endregion
    }
}
