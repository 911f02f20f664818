/*
 * Prepares the right-click menu of one form type through a ContextMenuManager held by the
 * instance. Before the menu opens, the manager receives the event and then finalizes the menu;
 * after it opens, the manager runs its after-step. Both hooks act only when the clicked form's
 * TypeEx matches the form type named in the attribute.
 */
#region REMARKS

#endregion

#region USING DIRECTIVES

using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// Right-click preparation for the "DORBEFEN_PLCOPERDTLS" form; the attribute and the TypeEx
    /// checks below use the same form type string and must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        #region CONSTRUCTORS

        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            // One manager is created per initializer and used by both hooks.
            _contextMenuManager = new ContextMenuManager(false);
        }

        #endregion

        #region METHODS

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var currentForm = eventInfo.CurrentForm;
            // String Equals is ordinal and case-sensitive, so a TypeEx that differs only in case
            // is skipped.
            if (currentForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.BeforeRightClickEx(currentForm, eventInfo, null);
                // Finalizing comes after BeforeRightClickEx, once the manager has handled the
                // event.
                _contextMenuManager.FinalInitializeMenu(currentForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var currentForm = eventInfo.CurrentForm;
            if (currentForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
            {
                _contextMenuManager.AfterRightClickEx(currentForm);
            }
        }
        #endregion
    }
}
