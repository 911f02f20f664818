/*
 * Builds the right-click menu for DORBEFEN_PLCOPERDTLS forms by handing the event to one
 * ContextMenuManager, which is created in the constructor and shared by the before and after
 * handlers. The EnableEvent attribute ties the class to that form type, and each handler checks
 * TypeEx again before acting.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models.Database;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Frontend;

using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    
    public class PlanningCostingOperationDetailsContextMenuInitializer
        : ApplicationRightClickEvent
    {
        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        [LogNotTraced]
        public override void OnRightClickBefore(
            ref PContextMenuInfo eventInfo,
            bool BubbleEvent,
            string formTypeEx
                                               )
        {
            var form = eventInfo.CurrentForm;

            // Forms of any other type pass through with no menu change.
            if(form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // BeforeRightClickEx must run before FinalInitializeMenu completes the menu for
                // this form. Null is passed as the third argument.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }
            
            

        }

        [LogNotTraced]
        public override void OnRightClickAfter(
            ref PContextMenuInfo eventInfo,
            bool BubbleEvent,
            string formTypeEx
                                              )
        {
            var form = eventInfo.CurrentForm;

            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                
                // Only the after-click step runs here, because the menu was already built in
                // OnRightClickBefore.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
