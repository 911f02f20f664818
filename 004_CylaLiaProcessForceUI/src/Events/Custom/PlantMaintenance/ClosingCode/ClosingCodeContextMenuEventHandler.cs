/*
 * When the "DeleteRow" context-menu command finishes, removes the chosen row from the form's
 * "Data" table and queues its original code in the "Delete" table. The row index comes from the
 * "DeletedRow" user data source. After the removal, the matrix is reloaded from the table and the
 * form is marked as changed. Every COM object fetched along the way is released afterwards, even
 * when nothing was deleted.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ClosingCode
{
    /// <summary>
    /// Context Menu Event Handler for Closing Code Setup 
    /// </summary>
    [EnableEvent("DORBEFEN_CloseCode")]
    class ClosingCodeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// On Before Event Menu Handler
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) { }

        /// <summary>
        /// On After Event Menu Handler
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow")
            {
                var Form = menuEvent.CurrentForm;
                var DataSources = Form.DataSources;
                var DataTables = DataSources.DataTables;
                var Data = DataTables.Item("Data");
                var Rows = Data.Rows;
                var Delete = DataTables.Item("Delete");
                var DeleteRows = Delete.Rows;
                var UserDataSources = DataSources.UserDataSources;
                var DeletedRow = UserDataSources.Item("DeletedRow");
                var Items = Form.Items;
                var DataMtx_Item = Items.Item("DataMtx");
                var Matrix = DataMtx_Item.Specific as SAPbouiCOM.Matrix;
                var CommonSetting = Matrix.CommonSetting;
                try
                {
                    // Freezing stops repainting during the edits, and the finally block always
                    // unfreezes, including after the early return.
                    Form.Freeze(true);
                    // User edits are pushed into the "Data" table first, because the reload below
                    // would otherwise discard them.
                    Matrix.FlushToDataSource();
                    var DeletedRowValueEx = DeletedRow.ValueEx;
                    // An empty value or "-1" means no row is selected, so nothing is changed.
                    if (string.IsNullOrEmpty(DeletedRowValueEx) || DeletedRowValueEx == "-1")
                        return;
                    var RowIDx = Convert.ToInt32(DeletedRowValueEx);
                    var OrgCode = Data.GetValue("OrgCode", RowIDx).ToString();
                    Rows.Remove(RowIDx);
                    DeleteRows.Add();
                    // The new row sits at Count - 1. For example, with two codes already queued,
                    // Add makes three and the code is written at index 2.
                    Delete.SetValue("Code", DeleteRows.Count - 1, OrgCode);
                    Matrix.LoadFromDataSourceEx(false);
                    // In the matrix's one-based numbering, the remaining row count is the last
                    // row, whose first column is made editable.
                    CommonSetting.SetCellEditable(Rows.Count, 1, true);
                    // Switching from OK to update mode makes the form treat the removal as a
                    // pending change.
                    if (Form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        Form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    Form.Freeze(false);
                    // Objects are released in reverse order of acquisition.
                    Memory.ReleaseComObject(CommonSetting);
                    Memory.ReleaseComObject(Matrix);
                    Memory.ReleaseComObject(DataMtx_Item);
                    Memory.ReleaseComObject(Items);
                    Memory.ReleaseComObject(DeletedRow);
                    Memory.ReleaseComObject(UserDataSources);
                    Memory.ReleaseComObject(DeleteRows);
                    Memory.ReleaseComObject(Delete);
                    Memory.ReleaseComObject(Rows);
                    Memory.ReleaseComObject(Data);
                    Memory.ReleaseComObject(DataTables);
                    Memory.ReleaseComObject(DataSources);
                    Memory.ReleaseComObject(Form);
                }
            }
        }
    }
}
