/*
 * Sets up the right-click menu for forms of type DORBEFEN_PLCOPERDTLS by passing both halves of
 * the right-click event to one ContextMenuManager, which the initializer creates once and reuses
 * for every click. The separate menu-click handler has empty before and after methods, so choosing
 * an entry does nothing in this code.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.CommonRows;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationCostingDetails;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

    }

    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public partial class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Created in the constructor and shared by the before and after right-click handlers of
        /// this instance.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        public PlanningCostingOperationDetailsContextMenuInitializer() : base()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        /// <summary>
        /// The handler is registered for DORBEFEN_PLCOPERDTLS and checks the form type again before
        /// building the menu.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form form = eventInfo.CurrentForm;

            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                // Entries are prepared first and the menu is finalized after, both for the same
                // form.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(form);
            }

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form form = eventInfo.CurrentForm;

            if (form.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
               // Passes the form to the manager after the click has been processed, again only for
               // DORBEFEN_PLCOPERDTLS forms.
               _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
