/*
 * Controls whether the DeleteRow context-menu entry is offered on the effective meter type form's
 * DataMtx matrix. A right-click on a matrix row inside the "Data" table enables the entry only if
 * PlantMaintenanceDeleteManager allows that row's Code to be deleted. In that case the zero-based
 * row is stored in the "DeletedRow" user data source. Every other case disables the entry and
 * stores -1.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EffectiveMeterType
{
    [EnableEvent("DORBEFEN_EMType")]
    class EffectiveMeterTypeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            var form_ = eventInfo.CurrentForm;
            var menu = form_.Menu;
            var delItem = menu.Item("DeleteRow");
            var dataSources = form_.DataSources;
            var dataTables = dataSources.DataTables;
            var masterTable = dataTables.Item("Data");
            var masterTableRows = masterTable.Rows;

            try
            {
                if (eventInfo.ItemUID != "DataMtx")
                {
                    delItem.Enabled = false;
                    SetRowNo(dataSources, -1);
                    return;
                }

                var row_ = eventInfo.Row;
                var rowsCount = masterTableRows.Count;
                // Matrix rows are one-based, so rows 1 through the table count map to indexes 0
                // through count - 1; with 4 rows, right-clicking row 4 is checked and may store
                // index 3.
                if ((row_) > 0 && (row_) <= rowsCount)
                {
                    if (CanDelete(masterTable, row_))
                    {
                        delItem.Enabled = true;
                        SetRowNo(dataSources, eventInfo.Row - 1);
                    }
                    else
                    {
                        delItem.Enabled = false;
                        SetRowNo(dataSources, -1);
                    }
                }
                else
                {
                    delItem.Enabled = false;
                    SetRowNo(dataSources, -1);
                }
            }
            finally
            {
                // Each of the seven COM objects taken above is released, also when the item check
                // returns early.
                Memory.ReleaseComObject(masterTableRows);
                Memory.ReleaseComObject(masterTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(delItem);
                Memory.ReleaseComObject(menu);
                Memory.ReleaseComObject(form_);
            }
        }
        /// <summary>
        /// Reads Code from table row rowNo - 1. A blank code is never deletable, and a null answer
        /// from the delete manager counts as false. Any exception also yields false, which leaves
        /// the menu entry disabled.
        /// </summary>
        private bool CanDelete(DataTable dataTable, int rowNo)
        {
            var canDelete = false;
            try
            {
                string code = dataTable.GetValue("Code", rowNo-1).ToString();
                if (!string.IsNullOrWhiteSpace(code))
                {
                    canDelete = PlantMaintenanceDeleteManager.CanDelete("", code, ObjectTypes.otEffectiveMeterType) ?? false;
                }
            }
            catch (System.Exception)
            {
                canDelete = false;                
            }
                        
            return canDelete;
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
        /// <summary>
        /// Stores the index as text in "DeletedRow" for the menu click handler to read.
        /// </summary>
        private  void SetRowNo(DataSource ds, int rowNo)
        {
            var userDs = ds.UserDataSources;
            var userDs_ = userDs.Item("DeletedRow");
            try
            {
                userDs_.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(userDs_);
                Memory.ReleaseComObject(userDs);
            }
        }
    }
}
