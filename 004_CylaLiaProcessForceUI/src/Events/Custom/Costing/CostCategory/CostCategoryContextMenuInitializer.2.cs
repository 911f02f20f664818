/*
 * Adds a delete entry to the context menu when a cost category matrix row is right-clicked, and
 * removes it again afterwards. Before the menu opens, the row is checked. If it qualifies, the
 * form id and row are stored in static members of CostCategoryForm, the form is flagged in
 * DeletionStates, and the entry is appended to the submenus of menu "1280". The menu handler reads
 * the stored row to do the actual removal. After the right-click is processed, the stored state is
 * reset and the entry is removed if it exists.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostCategory;
using SAPbouiCOM;
using MenuItem = SAPbouiCOM.MenuItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostCategory
{
    [EnableEvent("DORBEFEN_CostCategory")]
    class CostCategoryContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form frm = eventInfo.CurrentForm;

            if (frm.TypeEx == "DORBEFEN_CostCategory")
            {
                DataTable categories = frm.DataSources.DataTables.Item("CstCatDTb");

                // A row qualifies only if it is not -1 or 0, is not equal to the data table's row
                // count, and its Default column is not "Y". With 5 data table rows, only rows 1 to
                // 4 qualify. The Row - 1 < Count check keeps GetValue inside the table.
                if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != categories.Rows.Count &&
                    eventInfo.Row - 1 < categories.Rows.Count && Convert.ToBoolean(categories.GetValue("Default", eventInfo.Row - 1) != "Y"))
                {
                    CostCategoryForm.CurrentFormUniqueId = eventInfo.FormUID;
                    CostCategoryForm.DeletedRowNo = eventInfo.Row;
                    // DeletionStates is keyed by form unique id, so each open form gets its own
                    // flag.
                    CostCategoryForm.DeletionStates[eventInfo.FormUID] = true;

                    try
                    {
                        MenuItem mi = ConnectionHolder.Application.Menus.Item("1280"); // Data 
                        MenuCreationParams oCreationPackage =  ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams)  as MenuCreationParams;
                        oCreationPackage.Type = BoMenuType.mt_STRING;
                        oCreationPackage.UniqueID = "CostCategoryDeleteMenuId";
                        oCreationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_CostCategory_DeleteCategoryMenuItem");
                        // Count + 1 puts the new entry after all existing submenus of the parent
                        // menu.
                        oCreationPackage.Position = mi.SubMenus.Count + 1;
                        oCreationPackage.Enabled = true;
                        mi.SubMenus.AddEx(oCreationPackage);
                    }
                    catch(Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Runs with no row or form-type check of its own. It resets the shared state and removes
        /// the entry only when it exists, so repeated calls cause no error.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            CostCategoryForm.CurrentFormUniqueId = "";
            CostCategoryForm.DeletedRowNo = -1;

            try
            {
                MenuItem mi = ConnectionHolder.Application.Menus.Item("1280");
                if (mi.SubMenus.Exists("CostCategoryDeleteMenuId")) 
                    mi.SubMenus.RemoveEx("CostCategoryDeleteMenuId");
            }
            catch(Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
