/*
 * Lets users remove rows from the closing-code form's DataMtx matrix through the DeleteRow
 * context-menu entry. On right-click, ClosingCodeContextMenuInitializer enables or disables
 * DeleteRow. It also writes the chosen zero-based table row, or -1, into the "DeletedRow" user
 * data source. When DeleteRow is then clicked, ClosingCodeContextMenuEventHandler reads that value
 * back, removes the row from the "Data" table and appends its OrgCode to the "Delete" table. The
 * user data source is the only state the two classes share, so a row is removed only after the
 * right-click step has stored its index.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ClosingCode
{
    [EnableEvent("DORBEFEN_CloseCode")]
    class ClosingCodeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only the DeleteRow menu is handled; any other menu ID leaves the form untouched.
            if (menuEvent.MenuUID == "DeleteRow")
            {
                var form_ = menuEvent.CurrentForm;
                var dataSources = form_.DataSources;
                var dataTables = dataSources.DataTables;
                var masterTable = dataTables.Item("Data");
                var masterTableRows = masterTable.Rows;

                var deleteTable = dataTables.Item("Delete");
                var deleteTableRows = deleteTable.Rows;

                var userDataSources = dataSources.UserDataSources;
                var userDataSource = userDataSources.Item("DeletedRow");

                var items_ = form_.Items;
                var item_ = items_.Item("DataMtx");
                var matrix_ = item_.Specific as Matrix;
                var commonSettings_ = matrix_.CommonSetting;

                try
                {
                    // Freezing stops the form repainting between the row removal and the matrix
                    // reload; the finally block unfreezes it even on the early return below.
                    form_.Freeze(true);
                    // Flushing copies values typed into the matrix into the Data table first, so
                    // the reload after the removal does not overwrite them with older table
                    // values.
                    matrix_.FlushToDataSource();

                    var deletedRow = userDataSource.ValueEx;
                    
                    // An empty value or -1 means the last right-click did not pick a deletable
                    // row, so nothing is removed.
                    if (string.IsNullOrEmpty(deletedRow) || deletedRow == "-1")
                        return;

                    var toDel = Convert.ToInt32(deletedRow); // Convert row to int

                    // OrgCode is read before Remove, because afterwards index toDel points at the
                    // following row; with DeletedRow "2" the third table row's OrgCode is kept and
                    // that row is dropped.
                    var code  = masterTable.GetValue("OrgCode", toDel).ToString();
                    masterTableRows.Remove(toDel);
                    // Rows.Add appends a new row at the end of the Delete table, so Count - 1 is
                    // the index that receives the code.
                    deleteTableRows.Add();
                    deleteTable.SetValue("Code", deleteTableRows.Count - 1, code);
                    matrix_.LoadFromDataSourceEx();
                    // After the removal and reload, this makes column 1 of the matrix row numbered
                    // by the new table count editable; with 5 rows left, that is row 5, column 1.
                    commonSettings_.SetCellEditable(masterTableRows.Count, 1, true);
                    // An unchanged form is moved from OK to update mode so it counts as modified;
                    // in any other mode it keeps its mode.
                    if (form_.Mode == BoFormMode.fm_OK_MODE)
                        form_.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form_.Freeze(false);
                    // Every COM object taken above, the form included, is released here whether
                    // the method returns early, completes or throws.
                    Memory.ReleaseComObject(commonSettings_);
                    Memory.ReleaseComObject(matrix_);
                    Memory.ReleaseComObject(item_);
                    Memory.ReleaseComObject(items_);                    
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(deleteTableRows);
                    Memory.ReleaseComObject(deleteTable);
                    Memory.ReleaseComObject(masterTableRows);
                    Memory.ReleaseComObject(masterTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form_);
                }
            }
        }
    }

    [EnableEvent("DORBEFEN_CloseCode")]
    class ClosingCodeContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Decides on each right-click whether DeleteRow is offered and stores the row it would act
        /// on. Outside DataMtx, and on row -1, row 0 or the row whose number equals the Data
        /// table's row count, the entry is disabled and -1 is stored. For example, with 5 table
        /// rows, right-clicking matrix row 3 enables DeleteRow and stores 2, while row 5 disables
        /// it.
        /// </summary>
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
                if (eventInfo.Row != -1 && eventInfo.Row != 0 &&
                    eventInfo.Row != masterTableRows.Count)
                {
                    // Converts the one-based matrix row to a zero-based table index and checks
                    // that the index lies inside the table.
                    if ((eventInfo.Row) - 1 < masterTableRows.Count)
                    {

                        delItem.Enabled = true;
                        SetRowNo(dataSources, eventInfo.Row -1 );
                        return;
                    }
                }
                delItem.Enabled = false;
                SetRowNo(dataSources, -1);
            }
            finally
            {
                Memory.ReleaseComObject(masterTableRows);
                Memory.ReleaseComObject(masterTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(delItem);
                Memory.ReleaseComObject(menu);
                Memory.ReleaseComObject(form_);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
        /// <summary>
        /// Writes the index as text into "DeletedRow"; the menu handler turns it back into a number
        /// with Convert.ToInt32.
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
