/*
 * Carries out the "DeleteRow" context-menu command on the priority form after the menu click. It
 * reads the zero-based row index that PriorityContextMenuInitializer stored in the "DeletedRow"
 * user data source and removes that row from the "Data" data table. It then records the row's
 * "OrgCode" value as a new "Code" row in the "Delete" table. The matrix is reloaded and the form
 * put into Update mode, so pressing item "1" reaches PriorityEventHandler's save path.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Priority;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Priority
{
    [EnableEvent("DORBEFEN_Priority")]
    class PriorityContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// No checks are made before the click; all work happens after it.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow")
            {
                // All COM objects are obtained up front so the finally block can release each one,
                // in reverse order of acquisition.
                Form currentForm = menuEvent.CurrentForm;
                DataSource ds = currentForm.DataSources;
                DataTables dts = ds.DataTables;
                DataTable dt = dts.Item("Data");
                DataRows drs = dt.Rows;
                DataTable delete = dts.Item("Delete");
                DataRows delrs = delete.Rows;

                // get the current line index from user data
                UserDataSources uds = ds.UserDataSources;
                UserDataSource indexUDS = uds.Item("DeletedRow");


                Items items = currentForm.Items;
                Item matrixItem = items.Item("DataMtx");
                Matrix matrix = matrixItem.Specific as Matrix;
                CommonSetting CommonSetting = matrix.CommonSetting;

                try
                {
                    currentForm.Freeze(true);
                    // flush data from matrix to data table
                    matrix.FlushToDataSource();

                    String userData = indexUDS.ValueEx;
                    // The initializer writes "-1" when the right-click was not on a deletable row;
                    // this return still runs the finally block.
                    if (String.IsNullOrEmpty(userData) || userData == "-1")
                    {
                        return;
                    }
                    // Example: right-clicking matrix row 3 stored "2", so data-table row 2 is
                    // removed.
                    Int32 rowIndex = Convert.ToInt32(userData);


                    //deleted rows
                    var temp = dt.GetValue("OrgCode", rowIndex).ToString();
                    drs.Remove(rowIndex);


                    // Appends one row, whose index is then Count - 1, for example 0 for the first
                    // deletion.
                    delrs.Add(1);

                    // save the code of the removed row in the deleted data table
                    delete.SetValue("Code", delrs.Count - 1, temp);

                    //Reload
                    matrix.LoadFromDataSourceEx(false);

                    //keep the last row editable
                    CommonSetting.SetCellEditable(drs.Count, 1, true);

                    //Form Ok Mode -> Updatemode
                    if (currentForm.Mode == BoFormMode.fm_OK_MODE)
                        currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    currentForm.Freeze(false);
                    Memory.ReleaseComObject(CommonSetting);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(matrixItem);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(indexUDS);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(delrs);
                    Memory.ReleaseComObject(delete);
                    Memory.ReleaseComObject(drs);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dts);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(currentForm);
                }
            }
        }
    }

}
