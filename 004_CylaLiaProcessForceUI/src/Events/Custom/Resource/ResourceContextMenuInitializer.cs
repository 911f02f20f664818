/*
 * Builds and drives the right-click menu for forms of type "DORBEFEN_Resource". The constructor
 * registers three items with a shared context menu manager, each with a predicate that decides
 * whether it is enabled. Before the menu opens, the manager prepares its items, adds
 * matrix-specific entries when the click is on one of two matrices, and then finalizes the menu.
 * After the click, only the manager's after-click handling runs.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SBOForm = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    class ResourceContextMenuInitializer : ApplicationRightClickEvent
    {
        public ResourceContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

            _contextMenuManager.Add(new ContextMenuItem("_duplicate", "DORBEFEN_DuplicateObjects", ContextMenuType.String,
                ContextMenuItemType.Static, IsEnabled), 0);
            _contextMenuManager.Add(
                new ContextMenuItem("RscCalView", "DORBEFEN_ResourceCalendarView_MenuCaption",
                    ContextMenuType.String, ContextMenuItemType.Static, IsEnabled), 1);
            _contextMenuManager.Add(new ContextMenuItem("HdnRscCst", "DORBEFEN_HiddenResourceCosting",
                            ContextMenuType.String, ContextMenuItemType.Static, IsEnabledHiddenResourceCosting), 2);
        }

        /// <summary>
        /// Used by the duplicate and calendar view items, which are enabled in every form mode
        /// except Add and Find.
        /// </summary>
        private bool IsEnabled(SBOForm form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE;
        }

        /// <summary>
        /// The hidden costing item is enabled only on the Resource form and only in OK mode, so it
        /// is off in Update, Add and Find modes.
        /// </summary>
        private bool IsEnabledHiddenResourceCosting(SBOForm form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (form.TypeEx != "DORBEFEN_Resource")
                return false;
            if (form.Mode != BoFormMode.fm_OK_MODE)
                return false;

            return true;
        }

        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Resource")
            {
                SBOForm form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if (eventInfo.ItemUID == "rscPrpMtx" || eventInfo.ItemUID == "rscAttMtx")
                {
                    // The matrix collection is built lazily, on the first right-click over either
                    // matrix, before entries are taken from it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }

                // Finalization comes after both the general items and any matrix items have been
                // added, so it sees the full menu.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Resource")
            {
                SBOForm form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
