/*
 * Builds the right-click menus of the form type "DORBEFEN_OBOMTech" and clears them again
 * afterwards. The constructor registers entries with the shared _contextMenuManager; each entry
 * pairs a predicate that decides whether it shows for the clicked item with a builder that makes a
 * menu id unique to the clicked row. OnRightClickBefore runs BeforeRightClickEx, adds matrix
 * entries for the "Routings" matrix, then calls FinalInitializeMenu. OnRightClickAfter removes the
 * per-row report entry from menu "1280" and then calls AfterRightClickEx. The input/output grid
 * entries and the report entry rely on the clicked row's data, read through the grid's DataTable
 * and a bill of materials loaded from the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    internal partial class BillOfMaterialsTechnologyContextMenuInitializer : ApplicationRightClickEvent
    {
        public BillOfMaterialsTechnologyContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_BOMPropForOper", ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingOperationsGrid, GetPropertiesForOperationMenuItemUid)
            , 2);
            // The routing-relations entry, and the one guarded the same way further down, are
            // registered only when the client is not the browser client.
            if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser)
            {
                _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_OpOperRel", ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingMatrix, GetRoutingPosItemUid), 2);
            }
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingOperationsGrid, GetOperationGridAddMenuItemUid), 0);
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingOperationsGrid, GetOperationGridDelMenuItemUid)
            , 1);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_BOMPropForRes", ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingOperationsResourceGrid, GetPropertiesForResourceMenuItemUid)
            , 2);

            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingOperationsResourceGrid, GetOperationResourcesAddMenuItemUid), 0);
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingOperationsResourceGrid, GetOperationResourcesDelMenuItemUid)
                , 1);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_BOM_PropertiesForInputItems", ContextMenuType.String, ContextMenuItemType.Dynamic, IsSelectedInGrid, GetPropertiesForInputMenuItemUid)
            , 0);

            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_BOM_PropertiesForOutputItems", ContextMenuType.String, ContextMenuItemType.Dynamic, IsSelectedOutGrid, GetPropertiesForOutputItemUid)
            , 0);

            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsResourcePropertiesGrid, GetResourcePropertiesAddMenuItemUid), 0);
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsResourcePropertiesGrid, GetResourcePropertiesDelMenuItemUid)
            , 1);
            if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser)
            {
                // Shown under the same predicate as the other operation-grid entries, so it
                // appears on "OprGrd" outside view mode, but only on non-browser clients.
                _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenOperationRelations, ContextMenuType.String, ContextMenuItemType.Dynamic, IsRoutingOperationsGrid, GetOpeartionRelationMenuItemUid), 0);
            }

            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsOperationPropertiesGrid, GetOperationPropertiesAddMenuItemUid), 0);
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, "DORBEFEN_DelRow", ContextMenuType.String, ContextMenuItemType.Dynamic, IsOperationPropertiesGrid, GetOperationPropertiesDelMenuItemUid)
            , 1);
            // This is the only entry with a fixed base id; the id built from it for the clicked row
            // is what OnRightClickAfter looks for and removes.
            _contextMenuManager.Add(
                new ContextMenuItem("_MOBindAOFCR", "DORBEFEN_BOM_OpenAllOperationsForComponentReport", ContextMenuType.String, ContextMenuItemType.Dynamic, CanAllOperationsForComponentReportBeOpened, AllOperationsForComponentReportBeOpenedMenuItemUid), 3
            );
        }

        /// <summary>
        /// Each entry predicate matches the clicked item's UID exactly. Most of them also hide
        /// their entries in view mode, so add, delete and property rows are offered only while the
        /// form can be edited.
        /// </summary>
        private bool IsRoutingOperationsGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OprGrd" && form.Mode != BoFormMode.fm_VIEW_MODE;
        }

        private bool IsRoutingMatrix(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "Routings" && form.Mode != BoFormMode.fm_VIEW_MODE;
        }

        private bool IsRoutingOperationsResourceGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OprRscGrd" && form.Mode != BoFormMode.fm_VIEW_MODE;
        }

        /// <summary>
        /// This predicate and IsSelectedOutGrid do not check the form mode, so the input and output
        /// property entries also appear in view mode.
        /// </summary>
        private bool IsSelectedInGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OBSelInGrd";
        }

        /// <summary>
        /// The id builders all append the clicked row number to a fixed prefix. For example, row 3
        /// gives "_BOMPERReL3", so entries built for different rows get different ids.
        /// </summary>
        private string GetOpeartionRelationMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"_BOMPERReL{eventInfo.Row}";
        }

        private bool IsSelectedOutGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OBSelOutGr";
        }

        private bool IsResourcePropertiesGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "ResPrpGrd" && form.Mode != BoFormMode.fm_VIEW_MODE;
        }

        private bool IsOperationPropertiesGrid(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OperPrpGrd" && form.Mode != BoFormMode.fm_VIEW_MODE;
        }

        /// <summary>
        /// For example, right-clicking row 5 of "Routings" gives "_RtgOprRel5".
        /// </summary>
        private string GetRoutingPosItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_RtgOprRel{0}", eventInfo.Row);
        }

        private string GetPropertiesForOperationMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_OperProp{0}", eventInfo.Row);
        }

        private string GetOperationGridAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMOperAdd{0}", eventInfo.Row);
        }

        private string GetOperationGridDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMOperDel{0}", eventInfo.Row);
        }

        private string GetPropertiesForResourceMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_ResProp{0}", eventInfo.Row);
        }

        private string GetOperationResourcesAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMResAdd{0}", eventInfo.Row);
        }

        private string GetOperationResourcesDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMResDel{0}", eventInfo.Row);
        }

        private string GetPropertiesForInputMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_OBINProp{0}", eventInfo.Row);
        }

        private string GetPropertiesForOutputItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_OBOUTProp{0}", eventInfo.Row);
        }

        private string GetResourcePropertiesAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMResPrpAdd{0}", eventInfo.Row);
        }

        private string GetResourcePropertiesDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMResPrpDel{0}", eventInfo.Row);
        }

        private string GetOperationPropertiesAddMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMOperPrpAdd{0}", eventInfo.Row);
        }

        private string GetOperationPropertiesDelMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return string.Format("_BMOperPrpDel{0}", eventInfo.Row);
        }

        /// <summary>
        /// The form type is compared with ordinal, case-sensitive Equals. Right clicks on any other
        /// form return before the menu manager is touched.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (!formTypeEx.Equals("DORBEFEN_OBOMTech")) return;

            Form form = eventInfo.CurrentForm;
            // Only "Routings" is treated as a matrix here; the other item UIDs go through the
            // per-entry predicates alone.
            List<string> matrixItems = new List<string>();
            matrixItems.Add("Routings");
            // BeforeRightClickEx runs before the matrix branch and FinalInitializeMenu runs after
            // it, so the matrix entries built through CreationManager fall between the two calls.
            _contextMenuManager.BeforeRightClickEx(form, eventInfo);
            if (matrixItems.Contains(eventInfo.ItemUID) && form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // The shared matrix collection is built on the first matrix right click and reused
                // after that.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();
                // This call comes before InitializeContextMenuEx, so whatever it writes from the
                // grids is in place before the matrix menu is built.
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(form);
                MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
            }
            _contextMenuManager.FinalInitializeMenu(form);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (!formTypeEx.Equals("DORBEFEN_OBOMTech")) return;
            try
            {
                // The report entry is added under menu "1280" with the id built for the clicked row; it
                // is removed after every right click so the next click starts without a stale
                // entry. Failures are swallowed so the removal can never stop AfterRightClickEx
                // below from running.
                var menuItem = ConnectionHolder.Application.Menus.Item("1280");
                // Rebuilds the same id the report entry was created with, from the current row and
                // item. For example, row 4 of "OBSelOutGr" gives "_MOBindAOFCR4O".
                var reportMenuUid = AllOperationsForComponentReportBeOpenedMenuItemUid(eventInfo.CurrentForm, eventInfo);
                if (menuItem.SubMenus.Exists(reportMenuUid))
                    menuItem.SubMenus.RemoveEx(reportMenuUid);
            }
            catch
            { }
            // This runs whether or not the removal above succeeded.
            Form form = eventInfo.CurrentForm;
            _contextMenuManager.AfterRightClickEx(form);
        }

        /// <summary>
        /// Adds a suffix to the row number: "O" for the output grid and "I" for any other item. For
        /// example, row 2 of "OBSelInGrd" gives "_MOBindAOFCR2I", which keeps input and output rows
        /// with the same number apart.
        /// </summary>
        private string AllOperationsForComponentReportBeOpenedMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return $"{"_MOBindAOFCR"}{eventInfo.Row.ToString()}{(eventInfo.ItemUID == "OBSelOutGr" ? "O" : "I")}";
        }

        /// <summary>
        /// Returns true only when the click is on the input or output grid, the row's U_ItemType is
        /// a known code, and more than one routing-operation input/output line of the form's bill
        /// of materials has that item type and the row's U_BaseLine. Every other case returns
        /// false.
        /// </summary>
        private bool CanAllOperationsForComponentReportBeOpened(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "OBSelInGrd" || eventInfo.ItemUID == "OBSelOutGr")
            {
                var currentRow = eventInfo.Row;
                var items = form.Items;
                // The grid is typed dynamic, so the DataTable and GetValue calls below are bound
                // at run time, and the int and string casts are checked only then.
                dynamic grid;

                if (eventInfo.ItemUID == "OBSelInGrd")
                    grid = (Grid)(items.Item("OBSelInGrd").Specific);
                else
                    grid = (Grid)(items.Item("OBSelOutGr").Specific);

                var datatable = grid.DataTable;
                // Reads the row that was right-clicked, not the grid's selected row, so the result
                // follows the mouse position.
                int baseLine = (int)(datatable.GetValue("U_BaseLine", currentRow));
                string itemTypeValue = (string)(datatable.GetValue("U_ItemType", currentRow));
                ManufacturingComponentType itemType_mfc = ManufacturingComponentType.Item;

                if (GetManufacturingComponentType(itemTypeValue, out itemType_mfc))
                {
                    // A new document object is filled from the open form and then filtered in
                    // memory, so the count reflects what the form currently holds.
                    IBillOfMaterial _billOfMaterial = (IBillOfMaterial)UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);

                    _billOfMaterial.LoadFromForm(form);

                    List<IBillOfMaterialRoutingOperationInputOutput> list = _billOfMaterial.RoutingsOperationInputOutput.Where(x => x.U_ItemType == itemType_mfc && x.U_BaseLine == baseLine).ToList();

                    if (list.Count > 1)
                        return true;
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Maps the two-letter codes "IT", "CP", "SC" and "PH" to component types and returns true.
        /// Any other value, including null or a code in different letter case, returns false with
        /// Item as the out value, so callers must check the return before using it.
        /// </summary>
        public static bool GetManufacturingComponentType(string itemType, out ManufacturingComponentType manufacturingComponentType)
        {
            switch (itemType)
            {
                case "IT":
                    manufacturingComponentType = ManufacturingComponentType.Item;
                    return true;

                case "CP":
                    manufacturingComponentType = ManufacturingComponentType.CoProduct;
                    return true;

                case "SC":
                    manufacturingComponentType = ManufacturingComponentType.Scrap;
                    return true;

                case "PH":
                    manufacturingComponentType = ManufacturingComponentType.Phantom;
                    return true;

                default:
                    manufacturingComponentType = ManufacturingComponentType.Item;
                    return false;
            }
        }

        /// <summary>
        /// Walks the form's menu items in order and stops at the first one whose UID equals
        /// menuItemID, using ordinal, case-sensitive comparison. It returns false when the
        /// enumerator is null or when no item matches.
        /// </summary>
        private bool IsMenuItemPresent(string menuItemID, Form form)
        {
            bool result = false;
            System.Collections.IEnumerator items = form.Menu.GetEnumerator();
            if (items == null) return false;
            while (items.MoveNext())
            {
                if ((items.Current as MenuItem).UID.Equals(menuItemID))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
