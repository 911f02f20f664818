/*
 * Adds context-menu entries to the right-click menu of forms of type "DORBEFEN_MOROpBind". The
 * constructor registers three dynamic items with a context menu manager, each paired with a
 * predicate that decides whether it appears and a function that builds its menu uid from the
 * clicked row. Before a right-click on that form type, the manager evaluates the items and then
 * finalizes the menu. After any right-click, a leftover "_MOBindAOFCR" entry is removed from menu
 * "1280", and the manager's after-click step runs for this form type only.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.QueryGenerators;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [PostSharp.Patterns.Diagnostics.Log]
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MOROpBind")]
    internal class ManufacturingOrderOperationBindContextMenuInitializer : ApplicationRightClickEvent
    {
        public ManufacturingOrderOperationBindContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(
                string.Empty,
                "DORBEFEN_BOM_PropertiesForInputItems",
                ContextMenuType.String,
                ContextMenuItemType.Dynamic,
                IsSelectedINGrid,
                GetPropertiesForInputItemsMenuItemUid)
            , 1);
            _contextMenuManager.Add(new ContextMenuItem(
                string.Empty,
                "DORBEFEN_BOM_PropertiesForOutputItems",
                ContextMenuType.String,
                ContextMenuItemType.Dynamic,
                IsSelectedOUTGrid,
                GetPropertiesForOutputItemsMenuItemUid)
            , 2);
            _contextMenuManager.Add(new ContextMenuItem(
                "_MOBindAOFCR",
                "DORBEFEN_BOM_OpenAllOperationsForComponentReport",
                ContextMenuType.String,
                ContextMenuItemType.Dynamic,
                CanAllOperationsForComponentReportBeOpened,
                AllOperationsForComponentReportBeOpenedMenuItemUid)
            , 3);
        }

        private string GetPropertiesForInputItemsMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            // Appending the row gives each row its own uid, so row 3 yields "_MOOBINProp3".
            return "_MOOBINProp" + eventInfo.Row.ToString();
        }

        private bool IsSelectedINGrid(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // The input-properties item is offered only when the click lands on the "OBSelInGrd"
            // grid.
            if (eventInfo.ItemUID == "OBSelInGrd")
                return true;
            return false;
        }

        private bool CanAllOperationsForComponentReportBeOpened(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            bool result = false;


            // Clicks on any other item leave the result false, so the report entry is hidden.
            if ((eventInfo.ItemUID == "OBInptGrd" || eventInfo.ItemUID == "OBOutGrd" || eventInfo.ItemUID == "OBSelInGrd" || eventInfo.ItemUID == "OBSelOutGr"))
            {
                string itemTypeColumnName = "";
                // The two plain grids keep the component type in "ItemType", while the two
                // selection grids use "U_ItemType". The default branch cannot be reached because
                // the outer check admits only these four ids.
                switch (eventInfo.ItemUID)
                {
                    case "OBInptGrd":
                    case "OBOutGrd":
                        itemTypeColumnName = "ItemType";
                        break;
                    case "OBSelInGrd":
                    case "OBSelOutGr":
                        itemTypeColumnName = "U_ItemType";
                        break;
                    default:
                        break;
                }
                int requestedRow = eventInfo.Row;
                // A negative row, such as a click outside the data rows, leaves the result false.
                if (!string.IsNullOrEmpty(itemTypeColumnName) && requestedRow >= 0)
                {
                    SAPbouiCOM.Items formItems = form.Items;
                    SAPbouiCOM.Item item = formItems.Item(eventInfo.ItemUID);
                    SAPbouiCOM.Grid grid = (SAPbouiCOM.Grid)item.Specific;
                    SAPbouiCOM.DataTable dataTable = grid.DataTable;
                    try
                    {
                        bool routingIsNotSelected;
                        // Converts the grid row to its data table row before any cell values are
                        // read.
                        int dataTableRowIndex = grid.GetDataTableRowIndex(requestedRow);
                        int baseLine = (int)dataTable.GetValue("U_BaseLine", dataTableRowIndex);
                        var manufacturingComponentTypeStr = (string)dataTable.GetValue(itemTypeColumnName, dataTableRowIndex);
                        string selectedRouting = "";
                        ManufacturingComponentType manufacturingComponentType;

                        // If the type text does not convert to a ManufacturingComponentType, the
                        // result stays false.
                        if (API.Enumerators.ManufacturingComponentTypeConverter.Convert(manufacturingComponentTypeStr, out manufacturingComponentType))
                        {
                            // An empty or "0" routing counts as no selection, so lines of any
                            // routing code can match.
                            routingIsNotSelected = string.IsNullOrEmpty(selectedRouting) || selectedRouting == "0";

                            // The form's document object is read from the holder under the key
                            // "udo", using the current form's unique id.
                            var manufacturingorder = (IManufacturingOrder)CylaLia.Core.UI.Tools.FormDataHolder.GetResource(eventInfo.CurrentForm.UniqueID, "udo");

                            result = manufacturingorder.RoutingOperationInputOutput.Where(
                                x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine && (routingIsNotSelected || x.U_RtgCode == selectedRouting)).ToList().Count >= 1;
                        }
                    }
                    finally
                    {
                        // Releasing in finally frees the COM wrappers even when a cell read or the
                        // cast throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable, grid, item, formItems);
                    }
                }
            }
            return result;
        }

        private string GetPropertiesForOutputItemsMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            // Same scheme as the input item, so row 3 yields "_MOOBOUTProp3".
            return "_MOOBOUTProp" + eventInfo.Row.ToString();
        }

        private string AllOperationsForComponentReportBeOpenedMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            // Packs the prefix, row and grid id with "|" separators. Row 2 on "OBInptGrd" gives
            // "_MOBindAOFCR|2|OBInptGrd", so whoever handles the menu can recover both the row and
            // the grid.
            var result = $"{"_MOBindAOFCR"}|{eventInfo.Row.ToString()}|{eventInfo.ItemUID}";
            return result;
        }

        private bool IsSelectedOUTGrid(SAPbouiCOM.Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "OBSelOutGr")
                return true;
            return false;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_MOROpBind")
            {
                // No document object is passed here. The predicates that need one fetch it
                // themselves.
                _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo, null);
                _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Runs for every form type. Any exception is swallowed, so a missing menu or entry
                // does not stop the after-click step.
                var activeMenuPanel = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1280");
                if (activeMenuPanel.SubMenus.Exists("_MOBindAOFCR"))
                    activeMenuPanel.SubMenus.RemoveEx("_MOBindAOFCR");

            }
            catch { }
            if (formTypeEx.Equals("DORBEFEN_MOROpBind"))
            {
                _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
            }
        }
    }
}
