/*
 * Handles the "DeleteRow" menu click on the form named in the EnableEvent attribute. It removes
 * the row recorded in the "DeletedRow" user data source from the "Data" table and appends that
 * row's "OrgCode" to the "Delete" table. It then reloads the "DataMtx" matrix from the data. The
 * form stays frozen while this runs, and every COM object it obtains is released in the finally
 * block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EffectiveMeterType
{
    [EnableEvent("DORBEFEN_EMType")]
    class EffectiveMeterTypeContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if(menuEvent.MenuUID == "DeleteRow")
            {
                var form = menuEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var dataTable = dataTables.Item("Data");
                var dataRows =  dataTable.Rows;
                var deleteTable = dataTables.Item("Delete");
                var deleteRows = deleteTable.Rows;
                var userDataSources = dataSources.UserDataSources;
                var deletedRow = userDataSources.Item("DeletedRow");
                var items = form.Items;
                var mtx = items.Item("DataMtx");
                var mtxSpecific = mtx.Specific as SAPbouiCOM.Matrix;
                var mtxCommonSettings = mtxSpecific.CommonSetting;
                
                try
                {
                    form.Freeze(true);
                    // Flushing first copies any edits typed into the matrix into "Data", so the
                    // reload after the removal does not discard them.
                    mtxSpecific.FlushToDataSource();

                    var rowToRemoveValue = deletedRow.ValueEx;
                    // An empty value or "-1" means no row was recorded, so nothing changes, though
                    // the unfreeze and releases still run.
                    if (!String.IsNullOrEmpty(rowToRemoveValue) && rowToRemoveValue != "-1")
                    {
                        var rowToRemove = Convert.ToInt32(rowToRemoveValue);
                        // The code is read before Remove, because afterwards the same index points
                        // at the following row.
                        var code = dataTable.GetValue("OrgCode", rowToRemove).ToString();
                        dataRows.Remove(rowToRemove);

                        deleteRows.Add();
                        // Count-1 is the row just added: with two codes already pending, the new
                        // code goes into index 2.
                        deleteTable.SetValue("Code", deleteRows.Count-1, code);

                        mtxSpecific.LoadFromDataSourceEx();
                        // Matrix rows are 1-based, so with 3 rows left this addresses row 3, the
                        // last one, in column 1.
                        mtxCommonSettings.SetCellEditable(dataRows.Count, 1, true);

                        // Only OK mode is switched to Update mode, which marks the form as
                        // changed; any other mode is left as it is.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                }
                finally 
                { 
                    // Objects are released in the reverse order they were obtained, ending with
                    // the form itself.
                    form.Freeze(false);
                    Memory.ReleaseComObject(mtxCommonSettings);
                    Memory.ReleaseComObject(mtxSpecific);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(deletedRow);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(deleteRows);
                    Memory.ReleaseComObject(deleteTable);
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            // The base handler runs for every menu UID, including after a deletion.
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
        }
    }
}
