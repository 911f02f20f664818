/*
 * Builds the right-click context menu for forms of type "DORBEFEN_QualityPlan". Before the menu
 * opens, one shared ContextMenuManager prepares it. Matrix-row entries are added when the click
 * lands on "QPLinesMtx", and duplication entries only when the form is in OK or update mode; then
 * the menu is finalized. After the click, the same form goes back to that manager, so the before
 * and after handlers work on shared state.
 */
using System;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_QualityPlan")]
    [Log(AttributeExclude = false)]
    internal class QualityPlanContextMenuInitializer : ApplicationRightClickEvent
    {
        public QualityPlanContextMenuInitializer() : base()
        {
            // One manager per handler instance; both the before and after handlers use it.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            try
            {
                // Other form types are ignored and return without changes.
                if (formTypeEx == "DORBEFEN_QualityPlan")
                {
                    ConnectionHolder.Application.Menus.Item("1280");

                    Form oForm = eventInfo.CurrentForm;

                    _contextMenuManager.BeforeRightClickEx(oForm, eventInfo);

                    if (eventInfo.ItemUID == "QPLinesMtx")
                    {
                        // The matrix collection is built lazily, on the first right-click over the
                        // matrix, and then reused.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                        MatrixContextMenuManager.InitializeContextMenuEx(oForm.TypeEx, eventInfo,
                            _contextMenuManager.CreationManager);
                    }

                    // Duplication is offered only for a loaded record, in OK or update mode, and
                    // not in add or find mode.
                    if (oForm.Mode == BoFormMode.fm_OK_MODE || oForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        FormDataDuplicator.InitializeEx(oForm, _contextMenuManager.CreationManager);
                    }
                    // Runs after every entry above has been registered with the CreationManager.
                    _contextMenuManager.FinalInitializeMenu(oForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_QualityPlan")
                {
                    Form oForm = eventInfo.CurrentForm;
                    // Uses the same manager that prepared the menu in OnRightClickBefore.
                    _contextMenuManager.AfterRightClickEx(oForm); ;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
