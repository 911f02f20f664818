/*
 * Builds the right-click menu of the routing form. The constructor registers a static duplicate
 * entry and a per-row dynamic operation relations entry with one ContextMenuManager, and the
 * before and after right-click overrides drive that manager for form type DORBEFEN_Routing. Before
 * the menu opens, BeforeRightClickEx runs first. Matrix helper entries are then added when the
 * click is on the operations matrix or a non-empty grid, and FinalInitializeMenu ends the
 * sequence. After the click, AfterRightClickEx runs on the same manager.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    [EnableEvent("DORBEFEN_Routing")]
    internal partial class RoutingContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// The single manager shared by both overrides, so the items registered in the constructor
        /// are the ones prepared before and handled after each click.
        /// </summary>
        private ContextMenuManager _contextMenuManager;
        // Translation key of the per-row operation relations entry.
        private const string OpenOperationRelations = "DORBEFEN_OpenOperationRelations";
        public RoutingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

            // Duplicate entry; IsEnabled is checked per click and allows it only outside add and
            // find modes.
            _contextMenuManager.Add(
                  new ContextMenuItem(
                      "_duplicate"
                      , "DORBEFEN_DuplicateObjects"
                      , ContextMenuType.String
                      , ContextMenuItemType.Static
                      , IsEnabled
                      ), 0);

            // Dynamic entry with an empty fixed UID. Its real UID comes per click from
            // GetOpeartionRelationMenuItemUid, and IsOperationsMatrix limits it to the operations
            // matrix.
            _contextMenuManager.Add(
                new ContextMenuItem(
                    string.Empty
                    , OpenOperationRelations
                    , ContextMenuType.String
                    , ContextMenuItemType.Dynamic
                    , IsOperationsMatrix
                    , GetOpeartionRelationMenuItemUid
                    ),
                    0);
        }

        private string GetOpeartionRelationMenuItemUid(SAPbouiCOM.Form form, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            // A click on row 3 yields _RTGOPERReL2, so each matrix row gets its own menu UID.
            return $"_RTGOPERReL{eventInfo.Row - 1}"; // -1 numbering from header
        }

        private bool IsEnabled(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            return form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE;
        }
        private bool IsOperationsMatrix(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, CylaLia.Core.UI.Events.PContextMenuInfo eventInfo)
        {
            // In view mode the entry is withheld, even on the operations matrix.
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                return false;
            }
            return eventInfo.ItemUID == "rtgOprMtx";
        }

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Routing")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                SAPbouiCOM.DataTable operationPropertyDT = form.DataSources.DataTables.Item("OprPrpDT");
                SAPbouiCOM.DataTable operationResourceDT = form.DataSources.DataTables.Item("OprRscDT");
                SAPbouiCOM.DataTable operationResourceDetailDT = form.DataSources.DataTables.Item("OprRPrDT");
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                // The operations matrix always qualifies. The three grids qualify only when their
                // DataTable has rows, so an empty grid gets no matrix menu entries.
                if (eventInfo.ItemUID == "rtgOprMtx" || (eventInfo.ItemUID == "rtgOPrGrd" && operationPropertyDT.Rows.Count != 0) || (eventInfo.ItemUID == "rtgRscGrd" && operationResourceDT.Rows.Count != 0) || (eventInfo.ItemUID == "rtgRPrGrd" && operationResourceDetailDT.Rows.Count != 0))
                {
                    // The shared matrix collection is built once, on the first qualifying click.
                    if (!Helpers.MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        Helpers.MatrixContextMenuManager.InitializeMatrixCollection();
                    Helpers.MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);
                }
                // Runs whether or not matrix entries were added, after every item for this click
                // has been registered.
                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_Routing")
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                _contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
