/*
 * Handles the after-click of the DeleteRow context menu: it reads a stored row index, removes that
 * row from the "Data" table, appends the row's OrgCode to the "Delete" table, reloads the
 * "DataMtx" matrix from the data source and marks the form as changed. The form is frozen during
 * the work, and each COM object it fetches is released in the finally block.
 */
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    [EnableEvent("DORBEFEN_Priority")]
    internal class PriorityContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing happens before the click; all work runs after it.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow")
            {
                var Form = menuEvent.CurrentForm;
                var DataSources = Form.DataSources;
                var DataTables = DataSources.DataTables;
                var DataTable = DataTables.Item("Data");
                var DataRows = DataTable.Rows;
                var DeleteTable = DataTables.Item("Delete");
                var DeleteRows = DeleteTable.Rows;
                var UserDataSources = DataSources.UserDataSources;
                var DeletedRowField = UserDataSources.Item("DeletedRow");
                var Items = Form.Items;
                var Item = Items.Item("DataMtx");
                var Matrix = Item.Specific as Matrix;
                var CommonSettigns = Matrix.CommonSetting;

                try
                {
                    Form.Freeze(true);

                    // Flushing first writes pending matrix edits into "Data", so they survive the
                    // reload below.
                    Matrix.FlushToDataSource();
                    var deletedRow = DeletedRowField.ValueEx;
                    // An empty value or "-1" means no row is recorded; returning still runs the
                    // finally block, which unfreezes and releases.
                    if (string.IsNullOrEmpty(deletedRow) || deletedRow == "-1")
                        return;
                    var intDeletedRow = System.Convert.ToInt32(deletedRow);
                    var Code = DataTable.GetValue("OrgCode", intDeletedRow).ToString();
                    DataRows.Remove(intDeletedRow);
                    // After Add(1), Count - 1 is the new last row: with two rows already in
                    // "Delete", the code goes to index 2.
                    DeleteRows.Add(1);
                    DeleteTable.SetValue("Code", DeleteRows.Count - 1, Code);
                    Matrix.LoadFromDataSourceEx(false);
                    // Matrix rows are 1-based, so the remaining count addresses the last row: with
                    // four rows left, row 4 column 1 becomes editable.
                    CommonSettigns.SetCellEditable(DataRows.Count, 1,true);

                    // Switching from OK to Update mode shows the deletion as an unsaved change.
                    if (Form.Mode == BoFormMode.fm_OK_MODE)
                        Form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    Form.Freeze(false);
                    Memory.ReleaseComObject(CommonSettigns);
                    Memory.ReleaseComObject(Matrix);
                    Memory.ReleaseComObject(Item);
                    Memory.ReleaseComObject(Items);
                    Memory.ReleaseComObject(DeletedRowField);
                    Memory.ReleaseComObject(UserDataSources);
                    Memory.ReleaseComObject(DeleteRows);
                    Memory.ReleaseComObject(DeleteTable);
                    Memory.ReleaseComObject(DataRows);
                    Memory.ReleaseComObject(DataTable);
                    Memory.ReleaseComObject(DataTables);
                    Memory.ReleaseComObject(DataSources);
                    Memory.ReleaseComObject(Form);
                }
            }
        }
    }
}
