/*
 * Sets up the context menu for DORBEFEN_PLCOPERDTLS forms through one ContextMenuManager. Before a
 * right-click, the manager prepares the menu and then finalizes it. After the right-click, the
 * manager receives the form again.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics.Lamar.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
                // A single manager is kept per handler, so the before and after steps act on the
                // same object.
                _contextMenuManager = new ContextMenuManager(false);
        }
        [ExtremeDebugLog]
        [ExtremeWarningLog]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;

            // Right-clicks on any other form type leave the menu untouched.
            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                // Runs after BeforeRightClickEx so finalizing sees what that call set up.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [ExtremeDebugLog]
        [ExtremeWarningLog]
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
