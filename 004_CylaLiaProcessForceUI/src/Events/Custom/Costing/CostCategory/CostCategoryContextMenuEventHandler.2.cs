/*
 * Lets the user delete a row of the cost category matrix through a context menu entry that the
 * companion right-click handler adds. The two handlers share state through static members of
 * CostCategoryForm: the form unique id and the 1-based matrix row picked for deletion. After a
 * click on the custom entry, the matching data table row is removed, the matrix is redrawn and the
 * form is put into update mode. The pending state and the menu entry are then cleared, even when
 * the removal failed. A click on menu "1283" while a deletion is pending drops that pending state
 * and cancels the event.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory
{
    [EnableEvent("DORBEFEN_CostCategory")]
    class CostCategoryContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Acts only while a deletion is pending. For menu "1283" it clears the pending row and
        /// form id before the standard action runs, then stops the event from bubbling.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (!string.IsNullOrEmpty(CostCategoryForm.CurrentFormUniqueId))
            {
                if (menuEvent.MenuUID == "1283")
                {
                    CostCategoryForm.CurrentFormUniqueId = "";
                    CostCategoryForm.DeletedRowNo = -1;

                    this.SetBubbleEvent(false);
                }
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (!string.IsNullOrEmpty(CostCategoryForm.CurrentFormUniqueId))
            {
                if (menuEvent.MenuUID == "CostCategoryDeleteMenuId")
                {
                    // DeletedRowNo is a 1-based matrix row, and -1 means nothing is pending. Zero
                    // and negative values skip the removal and also skip the cleanup below.
                    if (CostCategoryForm.DeletedRowNo > 0)
                    {
                        try
                        {
                            Form frm = menuEvent.CurrentForm;
                            Matrix mtx = frm.Items.Item("CstCatMtx").Specific as Matrix;

                            // Flushing first copies any unsaved matrix edits into the data table,
                            // so the reload below does not lose them.
                            mtx.FlushToDataSource();

                            DataTable categories = frm.DataSources.DataTables.Item("CstCatDTb");

                            // The matrix counts rows from 1 and the data table from 0. For
                            // example, right-clicking matrix row 3 removes data table row 2.
                            categories.Rows.Remove(CostCategoryForm.DeletedRowNo - 1);

                            mtx.LoadFromDataSourceEx(false);

                            // Update mode marks the form as changed, so the deletion is saved with
                            // the form's normal update.
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }

                        // Runs whether or not the removal threw, so a failed attempt does not
                        // leave a stale row number for the next click.
                        CostCategoryForm.CurrentFormUniqueId = "";
                        CostCategoryForm.DeletedRowNo = -1;

                        try
                        {
                            MenuItem mi = ConnectionHolder.Application.Menus.Item("1280");
                            if (mi.SubMenus.Exists("CostCategoryDeleteMenuId")) 
                                mi.SubMenus.RemoveEx("CostCategoryDeleteMenuId");
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                }
            }
        }
    }
}
