/*
 * Deletes the right-clicked row of the "DataMtx" matrix after the "DeleteRow" menu action on the
 * Class form has run. The row index is taken from the "DeletedRow" user data source set by
 * ClassContextMenuInitializer. The row's "OrgCode" goes into the "Delete" table, which
 * ClassEventHandler later reads to delete from the database. The matrix is then reloaded and the
 * form moved from OK to update mode, which is the mode ClassEventHandler requires before saving.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Class
{
    [EnableEvent("DORBEFEN_Class")]
    class ClassContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty, so the menu action is not blocked.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow") //Delete Row
            {
                Form form = menuEvent.CurrentForm;
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dtData = dataTables.Item("Data");
                DataRows rowsData = dtData.Rows;
                DataTable dtDelete = dataTables.Item("Delete");
                DataRows rowsDelete = dtDelete.Rows;
                UserDataSources userDataSources = dataSource.UserDataSources;
                UserDataSource userDataSource = userDataSources.Item("DeletedRow");
                Items items = form.Items;
                Item itemDataMtx = items.Item("DataMtx");
                Matrix mxData = (Matrix)itemDataMtx.Specific;
                CommonSetting mxDataSetting = mxData.CommonSetting;
                try
                {
                    form.Freeze(true);
                    // Flushes matrix edits into "Data" so the reload below keeps them.
                    mxData.FlushToDataSource();
                    string rowNoStr = userDataSource.ValueEx;
                    // Either value means no deletable row was recorded; nothing is removed, and
                    // the finally block still unfreezes the form.
                    if (string.IsNullOrEmpty(rowNoStr) || rowNoStr == "-1")
                        return;
                    int rowNo = Convert.ToInt32(rowNoStr);
                    // Taken before Remove shifts later rows down by one index.
                    object orgCode = dtData.GetValue("OrgCode", rowNo).ToString();
                    rowsData.Remove(rowNo);
                    // The new row is the last one, so its index is Count - 1; with one code
                    // already queued, it is written at index 1.
                    rowsDelete.Add();
                    dtDelete.SetValue("Code", rowsDelete.Count - 1, orgCode);
                    mxData.LoadFromDataSourceEx();
                    // Matrix rows start at 1, so this addresses the last matrix row, which the
                    // initializer keeps undeletable, and re-enables editing of its first column.
                    mxDataSetting.SetCellEditable(rowsData.Count, 1, true);
                    // Update mode is what lets ClassEventHandler process the queued deletion when
                    // item "1" is pressed.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // Runs even on the early return, so the form is never left frozen.
                    form.Freeze(false);
                    Memory.ReleaseComObject(mxDataSetting);
                    Memory.ReleaseComObject(mxData);
                    Memory.ReleaseComObject(itemDataMtx);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(rowsDelete);
                    Memory.ReleaseComObject(dtDelete);
                    Memory.ReleaseComObject(rowsData);
                    Memory.ReleaseComObject(dtData);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
