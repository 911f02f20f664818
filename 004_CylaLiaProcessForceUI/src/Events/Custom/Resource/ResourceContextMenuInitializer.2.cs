/*
 * Builds the resource form's right-click menu. The constructor registers three static entries at
 * positions 0 to 2, each paired with a predicate that decides whether it is enabled for the
 * current form. Before a right-click, the manager prepares these entries, adds matrix row entries
 * when the click lands on rscPrpMtx or rscAttMtx, and then finalizes the menu. After the click, it
 * hands the form back to the manager. The entry IDs are the ones ResourceContextMenuEventHandler
 * acts on.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;



namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    internal class ResourceContextMenuInitializer : ApplicationRightClickEvent
    {
        private CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager _contextMenuManager;
        public ResourceContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem("_duplicate", "DORBEFEN_DuplicateObjects", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled), 0);
            _contextMenuManager.Add(new ContextMenuItem("RscCalView", "DORBEFEN_ResourceCalendarView_MenuCaption", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled), 1);
            _contextMenuManager.Add(new ContextMenuItem("HdnRscCst", "DORBEFEN_HiddenResourceCosting", ContextMenuType.String, ContextMenuItemType.Static, IsEnabledHiddenResourceCosting), 2);

        }

       

        /// <summary>
        /// Enables an entry in every form mode except Add and Find. For example, OK or Update mode
        /// returns true, while Find mode returns false.
        /// </summary>
        private bool IsEnabled(SAPbouiCOM.Form form, ref IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return !(form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE);
        }

        /// <summary>
        /// Stricter than IsEnabled: the entry is enabled only on the DORBEFEN_Resource form type,
        /// and only in OK mode. A form in Update mode with unsaved changes therefore does not get
        /// it.
        /// </summary>
        private bool IsEnabledHiddenResourceCosting(SAPbouiCOM.Form form, ref IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            if (form.TypeEx != "DORBEFEN_Resource")
            {
                return false;
            }

            if (form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                return false;
            }

            return true;

        }


        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Resource")
            {


                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                if (eventInfo.ItemUID == "rscPrpMtx" || eventInfo.ItemUID == "rscAttMtx")
                {
                    // The matrix collection is static state shared by all callers, so it is set up
                    // lazily on the first right-click over either matrix and reused after that.
                    if (MatrixContextMenuManager.IsMatrixCollectionInitialized == false)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                // Runs only after the static entries and any matrix entries have gone through the
                // shared CreationManager.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Resource")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                // Every right-click on the resource form that reached the before handler is
                // followed by this after step on the same manager.
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
