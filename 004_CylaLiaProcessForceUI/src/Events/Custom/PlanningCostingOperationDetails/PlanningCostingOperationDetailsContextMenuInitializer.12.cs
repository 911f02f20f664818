using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Messages;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// The attribute registers this handler for the "DORBEFEN_PLCOPERDTLS" form type, the same type
    /// each handler checks again below.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlanningCostingOperationDetailsContextMenuInitializer" /> class.
        /// </summary>
        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            // One manager is created per handler instance and shared by the before and after
            // events, so state prepared before the menu opens is used after it.
            _contextMenuManager = new ContextMenuManager(false);
        }

        /// <summary>
        /// Called when [right click before].
        /// </summary>
        /// <param name="eventInfo">The event information.</param>
        /// <param name="BubbleEvent">if set to <c>true</c> [bubble event].</param>
        /// <param name="formTypeEx">The form type ex.</param>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oForm = eventInfo.CurrentForm;
            // The event can arrive for other forms, so anything but this form type is ignored and
            // the menu is left untouched.
            if (!oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
                return;


            // The menu is prepared first and finalized second, because finalizing works on what
            // the prepare step set up.
            _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);
            _contextMenuManager.FinalInitializeMenu(oForm);
        }

        /// <summary>
        /// Called when [right click after].
        /// </summary>
        /// <param name="eventInfo">The event information.</param>
        /// <param name="BubbleEvent">if set to <c>true</c> [bubble event].</param>
        /// <param name="formTypeEx">The form type ex.</param>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form oForm = eventInfo.CurrentForm;
            if (!oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
                return;

            // This runs after the menu has opened and uses the same manager that prepared it.
            _contextMenuManager.AfterRightClickEx(oForm);
        }
    }
}
