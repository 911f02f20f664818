/*
 * Builds the right-click menu for quality plan forms. Before the menu opens, the handler prepares
 * one shared context menu manager, adds matrix row entries when the lines matrix was clicked and
 * duplication entries for an existing record, then finalizes the menu. After the click, the same
 * manager handles the form again.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanContextMenuInitializer : ApplicationRightClickEvent
    {
        public QualityPlanContextMenuInitializer()
        {
            // Created once per handler instance, so the before and after handlers work on the same
            // manager.
            _contextMenuManager = new ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_QualityPlan")
            {
                ConnectionHolder.Application.Menus.Item("1280");
                var form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "QPLinesMtx")
                {
                    // The matrix collection is built on the first click on the lines matrix and
                    // reused after that.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // Duplication entries appear only in OK or update mode, not in add or find mode.
                if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    FormDataDuplicator.InitializeEx(form, _contextMenuManager.CreationManager);
                }
                // Runs last so it sees every entry added above.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_QualityPlan")
            {
                var form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
