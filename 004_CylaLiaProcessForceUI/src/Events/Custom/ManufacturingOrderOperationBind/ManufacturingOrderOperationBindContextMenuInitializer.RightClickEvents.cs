/*
 * Builds the right-click menu for the form of type DORBEFEN_MOROpBind, which holds the OBSelInGrd
 * and OBSelOutGr grids. The constructor registers three dynamic entries with one shared
 * ContextMenuManager, and each entry pairs a visibility predicate with a function that builds a
 * per-row menu UID. The before-click handler passes the click to the manager and then finalizes
 * the menu. The after-click handler removes any leftover report entry and then runs the manager's
 * after-click step.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindContextMenuInitializer : ApplicationRightClickEvent
    {
        public ManufacturingOrderOperationBindContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_BOM_PropertiesForInputItems", ContextMenuType.String, ContextMenuItemType.Dynamic, IsSelectedINGrid, GetPropertiesForInputItemsMenuItemUid), 1);
            _contextMenuManager.Add(new ContextMenuItem(string.Empty, "DORBEFEN_BOM_PropertiesForOutputItems", ContextMenuType.String, ContextMenuItemType.Dynamic, IsSelectedOUTGrid, GetPropertiesForOutputItemsMenuItemUid), 2);

            _contextMenuManager.Add(new ContextMenuItem("_MOBindAOFCR", "DORBEFEN_BOM_OpenAllOperationsForComponentReport", ContextMenuType.String, ContextMenuItemType.Dynamic, CanAllOperationsForComponentReportBeOpened, AllOperationsForComponentReportBeOpenedMenuItemUid), 3);
        }

        

        /// <summary>
        /// Appends the clicked row, so row 4 gives "_MOOBINProp4", and each row gets its own UID.
        /// </summary>
        private string GetPropertiesForInputItemsMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return "_MOOBINProp" + eventInfo.Row.ToString();
        }

        private bool IsSelectedINGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "OBSelInGrd")
                return true;
            return false;
        }

        private bool CanAllOperationsForComponentReportBeOpened(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            // Only the two selection grids qualify, and a click on any other item hides the report
            // entry.
            if (eventInfo.ItemUID == "OBSelInGrd" || eventInfo.ItemUID == "OBSelOutGr")
            {
                var row = eventInfo.Row;
                Grid grid;
                var items = form.Items;
                if (eventInfo.ItemUID == "OBSelInGrd")
                    grid = (Grid)items.Item("OBSelInGrd").Specific;
                else
                    grid = (Grid)items.Item("OBSelOutGr").Specific;

                var dt = grid.DataTable;
                // Both casts unbox the value that GetValue returns, so a column holding a
                // different type throws InvalidCastException.
                var baseLine = (int)dt.GetValue("U_BaseLine", row);
                var strItemType = (string)dt.GetValue("U_ItemType", row);
                var manufacturingComponentType = ManufacturingComponentType.Item;
                // An unrecognised item-type code makes this false, so the entry stays hidden.
                if (GetManufacturingComponentType(strItemType, out manufacturingComponentType))
                {
                    // Reads the order stored for this form under the key "udo" and collects the
                    // routing input/output lines with the same component type and base line.
                    var mor = (IManufacturingOrder)FormDataHolder.GetResource(eventInfo.CurrentForm.UniqueID, "udo");
                    var routingOperationInputOutputs = mor.RoutingOperationInputOutput.Where(x => x.U_ItemType == manufacturingComponentType && x.U_BaseLine == baseLine).ToList();
                    // The entry is shown only when the component is bound to two or more lines; a
                    // single binding returns false.
                    if (routingOperationInputOutputs.Count > 1)
                        return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Maps a two-letter code to the enum. The default branch still sets Item but returns
        /// false, so callers must check the return value and not the out value.
        /// </summary>
        public static bool GetManufacturingComponentType(string itemType, out ManufacturingComponentType manufacturingComponentType)
        {
            /// Item = 0,
            /// CoProduct = 1,
            /// Scrap = 2,
            /// Phantom = 3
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

        private string GetPropertiesForOutputItemsMenuItemUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return "_MOOBOUTProp" + eventInfo.Row.ToString();
        }

        /// <summary>
        /// The suffix tells the grids apart: row 3 in the output grid gives "_MOBindAOFCR3O", and
        /// the same row in the input grid gives "_MOBindAOFCR3I".
        /// </summary>
        private string AllOperationsForComponentReportBeOpenedMenuItemUid(Form form, PContextMenuInfo eventInfo)
        {
            return "_MOBindAOFCR" + eventInfo.Row.ToString() + (eventInfo.ItemUID == "OBSelOutGr" ? "O" : "I");
        }

        private bool IsSelectedOUTGrid(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (eventInfo.ItemUID == "OBSelOutGr")
                return true;
            return false;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Clicks on other form types are ignored.
            if (formTypeEx != "DORBEFEN_MOROpBind") return;
            // The manager handles the click first, and only then is the menu finalized.
            _contextMenuManager.BeforeRightClickEx(eventInfo.CurrentForm, eventInfo);
            _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // This removal runs for every form type, because it comes before the form check.
                // Exceptions from the menu lookup are swallowed so that a failed removal does not
                // stop the rest of the handler.
                var view = ConnectionHolder.Application.Menus.Item("1280");
                if (view.SubMenus.Exists("_MOBindAOFCR"))
                    view.SubMenus.RemoveEx("_MOBindAOFCR");
            }
            catch
            {
            }
            if (!formTypeEx.Equals("DORBEFEN_MOROpBind")) return;
            // Only clicks on this form reach the manager's after-click processing.
            _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
        }
    }
}
