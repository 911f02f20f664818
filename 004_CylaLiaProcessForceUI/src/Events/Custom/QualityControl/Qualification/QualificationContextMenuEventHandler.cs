/*
 * Runs after a "DeleteRow" context-menu click on a form. It takes the row index stored in the
 * "DeletedRow" user data source and removes that row from the "Data" table. The removed row's
 * OrgCode is recorded in the "Delete" table. The "DataMtx" matrix is then reloaded, and the form
 * is switched to update mode so the change counts as unsaved.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Qualification
{
#pragma warning disable CS0618 // Type or member is obsolete
    [EnableEvent("DORBEFEN_QCQual")]
    class QualificationContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Left empty. BubbleEvent is passed by value, so nothing here could cancel the menu action
        /// anyway.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            
            if (menuEvent.MenuUID == "DeleteRow")
            {
                Form form = menuEvent.CurrentForm;
                DataSource dataSources = form.DataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable dataTableMain = dataTables.Item("Data");
                DataRows dataRowsMain = dataTableMain.Rows;
                DataTable dataTableDel = dataTables.Item("Delete");
                DataRows dataRowsDel = dataTableDel.Rows;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource udsDeletedRow = userDataSources.Item("DeletedRow");
                SAPbouiCOM.Items items = form.Items;
                Item item = items.Item("DataMtx");
                Matrix mtxMain = item.Specific as Matrix;
                CommonSetting commonSetting = mtxMain.CommonSetting;
                try
                {
                    // Freezing stops redraws while rows change; the finally block unfreezes even
                    // if a step throws.
                    form.Freeze(true);
                    // Pushes pending matrix edits into "Data" first, so the reload below does not
                    // discard them.
                    mtxMain.FlushToDataSource();
                    var currentRowDs = udsDeletedRow.ValueEx;
                    // An empty or "-1" index means no row was selected, so nothing changes.
                    if(!string.IsNullOrEmpty(currentRowDs) && currentRowDs != "-1")
                    {
                        var currentRow = Convert.ToInt32(currentRowDs);

                        // Read before Remove, because afterwards this index holds the next row;
                        // deleting index 2 of 5 shifts old row 3 down to 2.
                        dynamic replaceValue = dataTableMain.GetValue("OrgCode", currentRow).ToString();

                        dataRowsMain.Remove(currentRow);
                        dataRowsDel.Add(1);
                        // The added row is last, so its index is Count - 1; with two rows already
                        // present it lands at index 2.
                        dataTableDel.SetValue("Code", dataRowsDel.Count - 1, replaceValue);
                        mtxMain.LoadFromDataSourceEx(false);

                        commonSetting.SetCellEditable(dataRowsMain.Count, 1, true); //Last Row
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    // Every COM object fetched above is released, each child before the object it
                    // came from.
                    form.Freeze(false);
                    Memory.ReleaseComObject(commonSetting);
                    Memory.ReleaseComObject(mtxMain);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(udsDeletedRow);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataRowsDel);
                    Memory.ReleaseComObject(dataTableDel);
                    Memory.ReleaseComObject(dataRowsMain);
                    Memory.ReleaseComObject(dataTableMain);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                    
                }
            }
            
        }
    }
#pragma warning restore CS0618 // Type or member is obsolete
}
