/*
 * Builds and tears down the right-click menu for "DORBEFEN_Routing" forms. The constructor
 * registers two items with one shared context menu manager: a static duplicate item and a dynamic
 * operation-relations item. Before each right-click, the manager prepares the menu, matrix menus
 * are added for the operations matrix or a non-empty grid, and the menu is then finalized. After
 * the click, the manager is called again to clean up.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;


namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    partial class RoutingContextMenuInitializer: ApplicationRightClickEvent
    {
        public RoutingContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

           // Static item, shown only when IsEnabled allows it, so duplicating is offered only for
           // a record that already exists.
           _contextMenuManager.Add(new ContextMenuItem("_duplicate", "DORBEFEN_DuplicateObjects", ContextMenuType.String, ContextMenuItemType.Static, IsEnabled, null));
           // Dynamic item with no fixed id: its uid is built for each click by
           // GetOpeartionRelationMenuItemUid, and it appears only when IsOperationsMatrix returns
           // true.
           _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenOperationRelations, ContextMenuType.String, ContextMenuItemType.Dynamic, IsOperationsMatrix, GetOpeartionRelationMenuItemUid));

        }

        private string GetOpeartionRelationMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            // The uid takes a zero-based row number, so a click on row 3 gives "_RTGOPERReL2".
            return  "_RTGOPERReL" + (eventInfo.Row-1);
        }

        private bool IsEnabled(Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Add and find modes have no saved record to act on.
            if (form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_FIND_MODE) return false;
            return true;
        }

        private bool IsOperationsMatrix(Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo) {
            // View mode is checked first, so even the operations matrix gets no item while the
            // form is in view mode.
            if (form.Mode == BoFormMode.fm_VIEW_MODE)
                return false;
            if (eventInfo.ItemUID == "rtgOprMtx") return true;
           
            return false;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

                if (formTypeEx != "DORBEFEN_Routing") return;
                var routingForm = eventInfo.CurrentForm;
                var oprDT = routingForm.DataSources.DataTables.Item("OprPrpDT");
                var oprRscDT = routingForm.DataSources.DataTables.Item("OprRscDT");
                var oprRPrDT = routingForm.DataSources.DataTables.Item("OprRPrDT");
                
                _contextMenuManager.BeforeRightClickEx(routingForm, eventInfo, null);
                // Grids get matrix menus only when their data table has rows; the operations
                // matrix always gets them.
                if (
                    eventInfo.ItemUID == "rtgOprMtx"
                    || (eventInfo.ItemUID == "rtgOPrGrd" && oprDT.Rows.Count > 0)
                    || (eventInfo.ItemUID == "rtgRscGrd" && oprRscDT.Rows.Count > 0)
                    || (eventInfo.ItemUID == "rtgRPrGrd" && oprRPrDT.Rows.Count > 0)
                )
                {
                   
                    // The shared matrix collection is set up once, on the first click that needs
                    // it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(routingForm.TypeEx, eventInfo,_contextMenuManager.CreationManager);
                }

                // Runs for every click on this form type, whether or not matrix menus were added
                // above.
                _contextMenuManager.FinalInitializeMenu(routingForm);
                
            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

                 if (formTypeEx != "DORBEFEN_Routing") return;
                var form = eventInfo.CurrentForm;
                // Pairs with BeforeRightClickEx on the same shared manager.
                _contextMenuManager.AfterRightClickEx(form);

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
