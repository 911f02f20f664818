/*
 * Builds and removes the right-click menus for the "DORBEFEN_OBOMTech" form. The constructor
 * registers items with one ContextMenuManager. Each item pairs a caption key, a predicate on the
 * clicked grid or matrix and the form mode, a function that builds the item id from a prefix and
 * the clicked row, and an Operations value. OnRightClickBefore passes each click to the manager,
 * adds matrix entries when the "Routings" matrix is clicked outside view mode, and then finalizes
 * the menu. OnRightClickAfter removes the component-report entry from menu "1280" and then lets
 * the manager run AfterRightClickEx on the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Default;
using CylaLia.Core.UI.Events.NewMenu;
using CylaLia.Core.UI.Ribbon;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Database.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsComponentReport;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsInputOutputProperties;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsOperationProperties;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsOperationRelationsManager;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsOperationResourceProperties;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsOperationResources;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsOperations;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology.BillOfMaterialsResourceProperties;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.Creation;
using SAPbouiCOM;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    /// <summary>
    /// This form type string is also checked literally at the top of both right-click handlers, so
    /// all three must stay equal.
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMTech")]
    internal class BillOfMaterialsTechnologyContextMenuInitializer : ApplicationRightClickEvent
    {
        public BillOfMaterialsTechnologyContextMenuInitializer()
        {
            // The manager is built once per instance, and every item added below lives in it for
            // all later right-clicks on the form.
            _contextMenuManager = new ContextMenuManager(false);
            // Each registration passes an empty first argument, a caption key, the string type,
            // the dynamic kind, a predicate, an id builder and an Operations value cast to int
            // that goes to the manager along with the item.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_BOMPropForOper",
                                                         ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                         IsRoutingOperationsGrid,
                                                         GetPropertiesForOperationMenuItemUid), (int)Operations.Edit);

            // Browser clients never get the operation-relation item on the "Routings" matrix,
            // because the item is only registered when the client type is not ct_Browser.
            if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser)
            {
                _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_OpOperRel",
                                                             ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                             IsRoutingMatrix,
                                                             GetRoutingPosItemUid), (int)Operations.Edit);
            }

            // The same caption "DORBEFEN_AddRow" is used on several grids. Only the grid check and
            // the id prefix tell them apart, so each pair must stay matched.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow",
                                                         ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                         IsRoutingOperationsGrid,
                                                         GetOperationGridAddMenuItemUid), (int)Operations.Add);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_DelRow",
                                                         ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                         IsRoutingOperationsGrid,
                                                         GetOperationGridDelMenuItemUid), (int)Operations.Delete);
            // The resource grid gets its own properties, add and delete items. Its id prefixes
            // (_ResProp, _BMResAdd, _BMResDel) differ from those of the operation grid.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_BOMPropForRes",
                                                        ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                        IsRoutingOperationsResourceGrid,
                                                        GetPropertiesForResourceMenuItemUid),
                                                        (int)Operations.Edit);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow",
                                                        ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                        IsRoutingOperationsResourceGrid,
                                                        GetOperationResourcesAddMenuItemUid), (int)Operations.Add);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_DelRow",
                                                        ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                        IsRoutingOperationsResourceGrid,
                                                        GetOperationResourcesDelMenuItemUid), (int)Operations.Delete);
            // The predicates for the selected input and output grids do not check the form mode,
            // so these two property items can appear in view mode as well.
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_BOM_PropertiesForInputItems",
                                                        ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                        IsSelectedInGrid,
                                                        GetPropertiesForInputMenuItemUid), (int)Operations.Add);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_BOM_PropertiesForOutputItems",
                                                        ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                        IsSelectedOutGrid,
                                                        GetPropertiesForOutputItemUid), (int)Operations.Add);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow",
                                                       ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                        IsResourcePropertiesGrid,
                                                       GetResourcePropertiesAddMenuItemUid), (int)Operations.Add);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_DelRow",
                                                      ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                        IsResourcePropertiesGrid,
                                                      GetResourcePropertiesDelMenuItemUid), (int)Operations.Delete);

            if (ConnectionHolder.Application.ClientType != BoClientType.ct_Browser)
            {
                // The caption comes from the OpenOperationRelations member, not from a literal.
                // Like the routing matrix item above, this item is left out for browser clients.
                _contextMenuManager.Add(new ContextMenuItem(string.Empty, OpenOperationRelations,
                                                             ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                             IsRoutingOperationsGrid,
                                                             GetOpeartionRelationMenuItemUid), (int)Operations.Add);
            }

            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_AddRow",
                                                     ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                    IsOperationPropertiesGrid,
                                                     GetOperationPropertiesAddMenuItemUid), (int)Operations.Add);

            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_DelRow",
                                                     ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                    IsOperationPropertiesGrid,
                                                     GetOperationPropertiesDelMenuItemUid), (int)Operations.Delete);

            // This is the only item whose first argument is not empty. "_MOBindAOFCR" is also the
            // prefix its id builder uses and the submenu id that OnRightClickAfter removes from
            // menu "1280", so the three must match.
            _contextMenuManager.Add(new ContextMenuItem("_MOBindAOFCR", "DORBEFEN_BOM_OpenAllOperationsForComponentReport",
                                                         ContextMenuType.String, ContextMenuItemType.Dynamic,
                                                         CanAllOperationsForComponentReportBeOpened,
                                                         AllOperationsForComponentReportBeOpenedMenuItemUid),
                                    (int)(Operations.View));
        }

        /// <summary>
        /// Example: a right-click on "OprGrd" while the form is in fm_VIEW_MODE returns false, so
        /// none of the properties, add, delete or relation items tied to this predicate appear. Any
        /// other mode lets them through.
        /// </summary>
        private bool IsRoutingOperationsGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OprGrd" && (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE);
        }

        private bool IsRoutingMatrix(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "Routings" && (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE);
        }

        private bool IsRoutingOperationsResourceGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OprRscGrd" && (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE);
        }

        /// <summary>
        /// Only the item id is compared here, with no mode check.
        /// </summary>
        private bool IsSelectedInGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OBSelInGrd";
        }

        /// <summary>
        /// Example: row 3 gives "_BOMPERReL3". The row is appended so that the id reflects the row
        /// that was clicked.
        /// </summary>
        private string GetOpeartionRelationMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return "_BOMPERReL" + eventInfo.Row;
        }

        private bool IsSelectedOutGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OBSelOutGr";
        }

        private bool IsResourcePropertiesGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "ResPrpGrd" && (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE);
        }

        private bool IsOperationPropertiesGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return eventInfo.ItemUID == "OperPrpGrd" && (eventInfo.CurrentForm.Mode != BoFormMode.fm_VIEW_MODE);
        }

        /// <summary>
        /// Example: a click on row 0 of the "Routings" matrix gives "_RtgOprRel0".
        /// </summary>
        private string GetRoutingPosItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_RtgOprRel{eventInfo.Row}";
        }

        private string GetPropertiesForOperationMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_OperProp{eventInfo.Row}";
        }

        /// <summary>
        /// The add and delete builders for each grid use different prefixes (_BMOperAdd,
        /// _BMOperDel). This keeps their ids apart even though the captions "DORBEFEN_AddRow" and
        /// "DORBEFEN_DelRow" are shared across grids.
        /// </summary>
        private string GetOperationGridAddMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMOperAdd{eventInfo.Row}";
        }

        private string GetOperationGridDelMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMOperDel{eventInfo.Row}";
        }

        private string GetPropertiesForResourceMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_ResProp{eventInfo.Row}";
        }

        private string GetOperationResourcesAddMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMResAdd{eventInfo.Row}";
        }

        private string GetOperationResourcesDelMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMResDel{eventInfo.Row}";
        }

        private string GetPropertiesForInputMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_OBINProp{eventInfo.Row}";
        }

        private string GetPropertiesForOutputItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_OBOUTProp{eventInfo.Row}";
        }

        /// <summary>
        /// The resource-properties prefixes _BMResPrpAdd and _BMResPrpDel also differ from the
        /// resource grid's _BMResAdd and _BMResDel. They only share the start of the string.
        /// </summary>
        private string GetResourcePropertiesAddMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMResPrpAdd{eventInfo.Row}";
        }

        private string GetResourcePropertiesDelMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMResPrpDel{eventInfo.Row}";
        }

        private string GetOperationPropertiesAddMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMOperPrpAdd{eventInfo.Row}";
        }

        private string GetOperationPropertiesDelMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_BMOperPrpDel{eventInfo.Row}";
        }

        /// <summary>
        /// Runs for every right-click before the menu is shown. It returns at once for any other
        /// form type.
        /// </summary>
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,
                                                string formTypeEx)
        {
            if (!formTypeEx.Equals("DORBEFEN_OBOMTech")) return;
            var currentForm = eventInfo.CurrentForm;

            // Only item ids in this list get matrix-level menu entries. At present that is only
            // the "Routings" matrix.
            var formUidsToInitializeMatrix = new List<string>()
            {
                "Routings"
            };

            // The manager evaluates the registered items first. The matrix branch below then adds
            // to the same manager through its CreationManager.
            _contextMenuManager.BeforeRightClickEx(currentForm, eventInfo, null);

            if (formUidsToInitializeMatrix.Contains(eventInfo.ItemUID) && currentForm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // The matrix collection is shared through the static MatrixContextMenuManager. It
                // is initialized on the first qualifying click and reused afterwards.
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                {
                    MatrixContextMenuManager.InitializeMatrixCollection();
                }

                // Inside this branch the grids' data tables are saved to the DB data source, with
                // false as the second argument, before the matrix entries are built. Keep this
                // order when changing the branch.
                BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(currentForm, false);
                MatrixContextMenuManager.InitializeContextMenuEx(formTypeEx, eventInfo, _contextMenuManager.CreationManager);
            }

            // Called on every right-click of this form, whether or not any item or matrix entry
            // was added, and always after both kinds of addition.
            _contextMenuManager.FinalInitializeMenu(currentForm);
        }

        /// <summary>
        /// Runs after the menu is dismissed and cleans up what OnRightClickBefore added.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent,
                                               string formTypeEx)
        {
            if (!formTypeEx.Equals("DORBEFEN_OBOMTech")) return;
            try
            {
                // Menu "1280" is looked up and the "_MOBindAOFCR" submenu is removed only if it
                // exists. Any exception here is swallowed, so AfterRightClickEx below still runs.
                var reportMenuItem = ConnectionHolder.Application.Menus.Item("1280");
                if (reportMenuItem.SubMenus.Exists("_MOBindAOFCR"))
                    reportMenuItem.SubMenus.RemoveEx("_MOBindAOFCR");
            }
            catch
            {
            }
            var form = eventInfo.CurrentForm;

            _contextMenuManager.AfterRightClickEx(form);
        }

        /// <summary>
        /// Example: row 2 on "OBInptGrd" gives "_MOBindAOFCR|2|OBInptGrd", which is the prefix, row
        /// and item id joined by pipes.
        /// </summary>
        private string AllOperationsForComponentReportBeOpenedMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"_MOBindAOFCR|{eventInfo.Row.ToString()}|{eventInfo.ItemUID}";
        }

        /// <summary>
        /// Returns true only when the click is on one of four component grids at a non-negative
        /// row, the row's item type converts to a ManufacturingComponentType, and the bill of
        /// materials loaded from the form has at least one routing input/output line that matches
        /// that type, the row's base line and the routing filter.
        /// </summary>
        private bool CanAllOperationsForComponentReportBeOpened(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            var result = false;
            // For any item id outside these four, result stays false and the method does no
            // further work.
            if ((new List<string>(){ "OBInptGrd", "OBOutGrd" , "OBSelInGrd",  "OBSelOutGr" }).Contains(eventInfo.ItemUID))
            {
                var type = "";
                // The plain input and output grids hold the type in column "ItemType". The
                // selected-input and selected-output grids hold it in "U_ItemType".
                switch (eventInfo.ItemUID)
                {
                    case "OBInptGrd":
                    case "OBOutGrd":
                        type = "ItemType";
                        break;
                    case "OBSelInGrd":
                    case "OBSelOutGr":
                        type = "U_ItemType";
                        break;
                }

                var lineNr = eventInfo.Row;

                // A negative row skips the lookup, and false is returned.
                if (!string.IsNullOrEmpty(type) && lineNr >= 0)
                {
                    var iteams = form.Items;
                    var item = iteams.Item(eventInfo.ItemUID);

                    Grid grid = item.Specific;
                    var dbDataSource = grid.DataTable;

                    try
                    {
                        // The grid's row index is mapped to its DataTable row before any value is
                        // read.
                        var row = grid.GetDataTableRowIndex(lineNr);

                        int baseLine = dbDataSource.GetValue("U_BaseLine", row);
                        string componentType = dbDataSource.GetValue(type, row);
                        // The selected routing code comes from the "OBRtgUDS" user data source,
                        // trimmed of surrounding spaces.
                        var selectedRouting = form.DataSources.UserDataSources.Item("OBRtgUDS")
                                                  .Value.Trim();

                        // Product is only the starting value for the out parameter. If Convert
                        // returns false, the block is skipped and result stays false.
                        ManufacturingComponentType manufacturingComponentType = ManufacturingComponentType.Product;
                        if (ManufacturingComponentTypeConverter.Convert(componentType,
                            out manufacturingComponentType))
                        {
                            // An empty routing code or "0" turns off the routing filter. For
                            // example, with "0" a matching line from any routing counts.
                            var routingIsNotSelected = string.IsNullOrEmpty(selectedRouting)
                                                       || (selectedRouting == "0");

                            // A new bill of materials document is created and loaded from the form
                            // on each right-click, so the check reflects the form's current
                            // contents.
                            IBillOfMaterial bom = UdoFactoryClass.CreateDocument("", ObjectTypes.ptBillOfMaterials);
                            (bom as UIUDOBean).LoadFromForm(form);

                            var values = bom


                                .RoutingsOperationInputOutput.Where(
                                                                    x =>
                                                                    x.U_ItemType
                                                                    == manufacturingComponentType
                                                                    && x.U_BaseLine == baseLine
                                                                    && (routingIsNotSelected
                                                                        || (x.U_RtgCode == selectedRouting)))
                                        .ToList();
                            // A single matching input/output line is enough to show the item.
                            result = values.Count >= 1;
                        }
                    }
                    finally
                    {
                        // These COM objects are released whether or not the reads above throw.
                        // With no catch, any exception still reaches the caller after the release.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { dbDataSource, grid, item, iteams });
                    }
                }
            }

            // Stays false on every path that does not reach the count check.
            return result;
        }
    }
}
