/*
 * Sets up the right-click context menu for forms of type DORBEFEN_PLCOPERDTLS. Both hooks check
 * the form type, then hand the form to one shared context menu manager: the before hook builds and
 * finalizes the menu, and the after hook passes the form back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            // The same manager instance serves both hooks.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            // The check is case-sensitive, and forms of any other type are left alone.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // Finalizing runs only after BeforeRightClickEx has processed the same form.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form = eventInfo.CurrentForm;
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
