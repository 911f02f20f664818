/*
 * Adjusts the forecast form's right-click menu around each click. Before the menu opens in OK
 * mode, OnRightClickBefore adds an entry under system menu "1280". It then enables Duplicate,
 * DeleteRow and CopyRow according to where the click landed in the RowsMtx matrix. It also stores
 * the picked zero-based row, or -1, in the form's "DeletedRow" user data source through SetRowNo.
 * OnRightClickAfter removes the added entry again for this form type. Every COM object fetched
 * here is released in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.SAP;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// UniqueID of the added submenu entry; the add and the later Exists and RemoveEx calls all
        /// key on this one value, so they must stay equal.
        /// </summary>
        public const string ShowMRPRelationMap = "shwMRLM";

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var form = eventInfo.CurrentForm;
                var menu = form.Menu;
                var duplicate_menu = menu.Item("Duplicate");
                var delete_menu = menu.Item("DeleteRow");
                var copy_menu = menu.Item("CopyRow");
                var dataSource = form.DataSources;
                var dataTables = dataSource.DataTables;
                var rowsDataTable = dataTables.Item("Rows");


                var rowsDataTableRows = rowsDataTable.Rows;
                try
                {
                    // Duplicate is offered only while the form is in OK mode, and the extra menu
                    // entry is added only in that mode too.
                    var can_edit = form.Mode == BoFormMode.fm_OK_MODE;
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        var sys_mrp = ConnectionHolder.Application.Menus.Item("1280");
                        var sys_mrp_subs = sys_mrp.SubMenus;
                        var rls_map_menu = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                        try
                        {
                            rls_map_menu.UniqueID = ShowMRPRelationMap;
                            // Count + 1 places the new entry after every submenu already under
                            // "1280".
                            rls_map_menu.Position = sys_mrp_subs.Count + 1;
                            rls_map_menu.Type = BoMenuType.mt_STRING;
                            rls_map_menu.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                            rls_map_menu.Enabled = true;
                            sys_mrp_subs.AddEx(rls_map_menu);
                        }
                        finally
                        {
                            // Released in reverse order of acquisition, even when AddEx throws.
                            Memory.ReleaseComObject(rls_map_menu);
                            Memory.ReleaseComObject(sys_mrp_subs);
                            Memory.ReleaseComObject(sys_mrp);
                        }
                    }
                    // A click anywhere outside the matrix disables the row actions and resets the
                    // stored row to -1.
                    if (eventInfo.ItemUID != "RowsMtx")
                    {
                        duplicate_menu.Enabled = can_edit;
                        delete_menu.Enabled = false;
                        copy_menu.Enabled = false;
                        this.SetRowNo(dataSource, -1);
                        return;
                    }
                    // Row 0 and -1 are rejected, as is a row equal to the data table's row count.
                    // For example, with 5 rows in "Rows", clicks on matrix rows 1 to 4 pass and
                    // store 0 to 3, while row 5 falls through.
                    if (eventInfo.Row != -1 && eventInfo.Row != 0 && eventInfo.Row != rowsDataTableRows.Count && eventInfo.Row - 1 < rowsDataTableRows.Count)
                    {
                        duplicate_menu.Enabled = false;
                        delete_menu.Enabled = true;
                        copy_menu.Enabled = true;
                        this.SetRowNo(dataSource, eventInfo.Row - 1);
                        return;
                    }
                    // Any matrix click that fails the row test is treated like a click outside the
                    // matrix.
                    duplicate_menu.Enabled = can_edit;
                    delete_menu.Enabled = false;
                    copy_menu.Enabled = false;
                    this.SetRowNo(dataSource, -1);
                    return;
                }
                finally
                {
                    // Released after every return path above, with the form itself released last.
                    Memory.ReleaseComObject(rowsDataTableRows);
                    Memory.ReleaseComObject(rowsDataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(copy_menu);
                    Memory.ReleaseComObject(delete_menu);
                    Memory.ReleaseComObject(duplicate_menu);
                    Memory.ReleaseComObject(menu);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Only the forecast form type triggers removal, matching the form that added the
                // entry.
                if (formTypeEx == "DORBEFEN_Forecast")
                {
                    var sys_mrp = ConnectionHolder.Application.Menus.Item("1280");
                    var sys_mrp_subs = sys_mrp.SubMenus;
                    try
                    {
                        // The Exists check keeps RemoveEx from running when no entry was added,
                        // such as after a right-click outside OK mode.
                        if (sys_mrp_subs.Exists(ShowMRPRelationMap))
                            sys_mrp_subs.RemoveEx(ShowMRPRelationMap);
                    }
                    catch (Exception ex)
                    { throw ex; }
                    finally
                    {
                        Memory.ReleaseComObject(sys_mrp_subs);
                        Memory.ReleaseComObject(sys_mrp);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes rowNo as text into the "DeletedRow" user data source; -1 is written for every
        /// click that does not hit a qualifying matrix row.
        /// </summary>
        private void SetRowNo(DataSource ds, int rowNo)
        {
            UserDataSources userds = ds.UserDataSources;

            UserDataSource r = userds.Item("DeletedRow");
            try
            {
                r.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(r);
                Memory.ReleaseComObject(userds);
            }
        }
    }
}
