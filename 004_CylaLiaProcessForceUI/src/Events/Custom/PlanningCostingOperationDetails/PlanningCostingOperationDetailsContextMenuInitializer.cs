/*
 * Builds the context menu for forms whose type is DORBEFEN_PLCOPERDTLS by passing right-click
 * events to one ContextMenuManager created with this handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;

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
            SAPbouiCOM.Form frm = eventInfo.CurrentForm;

            // Right-clicks on forms of any other type are ignored.
            if (frm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(frm, eventInfo, null);
                // FinalInitializeMenu is called after BeforeRightClickEx within the same
                // before-event.
                _contextMenuManager.FinalInitializeMenu(frm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form frm = eventInfo.CurrentForm;
            if (frm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // The after-phase uses the same manager instance as the before-phase.
                _contextMenuManager.AfterRightClickEx(frm);
            }
        }
    }
}
