/*
 * Sends right-click events for the DORBEFEN_PLCOPERDTLS form to one ContextMenuManager created in
 * the constructor. Before the menu opens, the manager gets the form and event info and then
 * finalizes the menu. After the click, the same manager instance gets the form again, so any state
 * it keeps between the two calls lives in that instance. Other form types pass through with no
 * action, and exceptions are rethrown unchanged.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    /// <summary>
    /// Subscribes this handler only to right-clicks on the DORBEFEN_PLCOPERDTLS form type.
    /// </summary>
    [EnableEvent("DORBEFEN_PLCOPERDTLS")]
    public class PlanningCostingOperationDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// One manager per handler instance, shared by the before and after callbacks.
        /// </summary>
        public PlanningCostingOperationDetailsContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        [Log(Level = LogLevel.Debug)]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                #region Handlers
                var oForm = eventInfo.CurrentForm;
                // The form type is checked again here, so events from any other form are ignored.
                // The comparison is a case-sensitive string match, and a null TypeEx would throw
                // and be rethrown below.
                if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
                {
                    // The menu must be built from the event info before FinalInitializeMenu runs
                    // on the same form.
                    _contextMenuManager.BeforeRightClickEx(oForm, eventInfo, null);
                    _contextMenuManager.FinalInitializeMenu(oForm);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        [Log(Level = LogLevel.Debug)]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                #region Handlers
                var oForm = eventInfo.CurrentForm;
                if (oForm.TypeEx.Equals("DORBEFEN_PLCOPERDTLS"))
                {
                    // Uses the same manager that prepared the menu in OnRightClickBefore.
                    _contextMenuManager.AfterRightClickEx(oForm);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
