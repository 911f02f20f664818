/*
 * Handles context-menu clicks on the cost category form, coordinating through static state on
 * CostCategoryForm (CurrentFormUniqueId and DeletedRowNo). Before menu "1283" runs while a form id
 * is set, it clears that state and stops the event from bubbling. After the custom delete menu is
 * clicked with a positive row number, it removes that row from the matrix's data table, reloads
 * the matrix and switches the form to update mode. It then clears the state and removes the custom
 * menu entry from menu "1280".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory
{
    [EnableEvent("DORBEFEN_CostCategory")]
    internal class CostCategoryContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (!string.IsNullOrEmpty(CostCategoryForm.CurrentFormUniqueId) &&
                menuEvent.MenuUID == "1283")
            {
                CostCategoryForm.CurrentFormUniqueId = "";
                CostCategoryForm.DeletedRowNo = -1;
                SetBubbleEvent(false);
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (!string.IsNullOrEmpty(CostCategoryForm.CurrentFormUniqueId) &&
                menuEvent.MenuUID == "CostCategoryDeleteMenuId" &&
                CostCategoryForm.DeletedRowNo > 0)
            {
                try
                {
                    var matrix =
                        menuEvent.CurrentForm.Items.Item("CstCatMtx").Specific as
                            SAPbouiCOM.Matrix;
                    // Flushing first keeps edits typed into the matrix from being lost when it
                    // reloads from the data table.
                    matrix.FlushToDataSource();
                    menuEvent.CurrentForm.DataSources.DataTables.Item("CstCatDTb")
                        .Rows.Remove(CostCategoryForm.DeletedRowNo - 1);
                    matrix.LoadFromDataSourceEx(false);
                    menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                // The state is cleared even if the removal failed, so a later click cannot reuse a
                // stale row number.
                CostCategoryForm.CurrentFormUniqueId = "";
                CostCategoryForm.DeletedRowNo = -1;
                try
                {
                    var parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    if (parentMenu.SubMenus.Exists("CostCategoryDeleteMenuId"))
                    {
                        parentMenu.SubMenus.RemoveEx("CostCategoryDeleteMenuId");
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }
    }
}
