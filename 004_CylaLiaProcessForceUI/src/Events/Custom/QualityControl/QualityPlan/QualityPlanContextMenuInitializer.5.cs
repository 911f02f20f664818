/*
 * Builds the right-click context menu for "DORBEFEN_QualityPlan" forms. Before the menu opens, the
 * shared ContextMenuManager prepares it for the form. Matrix entries are added when the click is
 * on QPLinesMtx, and duplication entries are added in OK or update mode. FinalInitializeMenu then
 * completes the menu. After the click, AfterRightClickEx runs on the same manager instance, which
 * lives as long as this initializer.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanContextMenuInitializer : ApplicationRightClickEvent

    {
        private ContextMenuManager _contextMenuManager;
        public QualityPlanContextMenuInitializer()

        {
            _contextMenuManager = new ContextMenuManager(false);
        }

        [Log(LogLevel.Debug)]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if (formTypeEx == "DORBEFEN_QualityPlan")

                {
                    ConnectionHolder.Application.Menus.Item("1280");
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                    if (eventInfo.ItemUID == "QPLinesMtx")
                    {
                        // The matrix collection is built lazily on the first right-click on the
                        // matrix, and later clicks reuse it.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }

                        MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                    }

                    // Only forms showing an existing record, in OK or update mode, get duplication
                    // entries; add or find mode skips them.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);
                    }

                    // This runs last so it sees every entry added by the matrix and duplicator
                    // steps above.
                    _contextMenuManager.FinalInitializeMenu(form);
                }
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace for the caller.
                throw;
            }
        }

        [Log(LogLevel.Debug)]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Right-clicks on other form types pass through untouched.
                if (formTypeEx == "DORBEFEN_QualityPlan")
                {
                    var form = eventInfo.CurrentForm;
                    _contextMenuManager.AfterRightClickEx(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
