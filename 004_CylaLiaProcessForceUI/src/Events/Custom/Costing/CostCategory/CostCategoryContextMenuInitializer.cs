/*
 * Adds a delete entry to the right-click menu of the cost category form when the clicked grid row
 * may be removed, and takes that entry away again after the click. The before handler stores the
 * form id, the clicked row and a per-form deletion flag in static members of CostCategoryForm,
 * then appends a string menu under menu "1280". The after handler clears the form id and row and
 * removes that menu entry. Errors in either menu step go to ExceptionHandler instead of
 * propagating.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory {
    [EnableEvent("DORBEFEN_CostCategory")]
    class CostCategoryContextMenuInitializer : ApplicationRightClickEvent {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {
            Form form = eventInfo.CurrentForm;
            if (form.TypeEx == "DORBEFEN_CostCategory") {
                var categoryDataSource = form.DataSources.DataTables.Item("CstCatDTb");
                // The row number is read as one-based, so row 3 reads table index 2. Rows -1 and
                // 0, and a row equal to the table's row count, are excluded, as is any row whose
                // "Default" column is "Y". With 5 table rows, only rows 1 to 4 can qualify.
                var canDeleteRow = eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != categoryDataSource.Rows.Count
                    && eventInfo.Row - 1 < categoryDataSource.Rows.Count
                    && (categoryDataSource.GetValue("Default", eventInfo.Row - 1) != "Y");
                if (canDeleteRow) {
                    CostCategoryForm.CurrentFormUniqueId = eventInfo.FormUID;
                    CostCategoryForm.DeletedRowNo = eventInfo.Row;
                    CostCategoryForm.DeletionStates[eventInfo.FormUID] = true;
                    try {
                        var moduleMenu = ConnectionHolder.Application.Menus.Item("1280");

                        MenuCreationParams dynamicMenu = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                        dynamicMenu.Type = BoMenuType.mt_STRING;
                        dynamicMenu.UniqueID = "CostCategoryDeleteMenuId";

                        dynamicMenu.String = Translation.GetTranslatedMessage("DORBEFEN_CostCategory_DeleteCategoryMenuItem");
                        // Count + 1 places the new entry after every existing submenu.
                        dynamicMenu.Position = moduleMenu.SubMenus.Count + 1;
                        dynamicMenu.Enabled = true;

                        moduleMenu.SubMenus.AddEx(dynamicMenu);
                    } catch (Exception exc) {
                        ExceptionHandler.RegisterError(exc.Message, true, exc);
                    }
                }
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx) {
            CostCategoryForm.CurrentFormUniqueId = "";
            CostCategoryForm.DeletedRowNo = -1;
            try {
                var moduleMenu = ConnectionHolder.Application.Menus.Item("1280");
                // The Exists check skips RemoveEx when the before handler added no entry, such as
                // after a click on a default row.
                if (moduleMenu.SubMenus.Exists("CostCategoryDeleteMenuId")) {
                    moduleMenu.SubMenus.RemoveEx("CostCategoryDeleteMenuId");
                }
            } catch (Exception exc) {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
    }
}
