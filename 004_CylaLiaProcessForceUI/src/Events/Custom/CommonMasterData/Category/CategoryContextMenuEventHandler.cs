/*
 * Handles the context-menu "DeleteRow" action on a form whose matrix "DataMtx" is bound to the
 * "Data" data table. After the base handler runs, it reads the row index stored in the
 * "DeletedRow" user data source and removes that row from "Data". It then records the row's
 * "OrgCode" in the "Delete" data table, reloads the matrix and puts the form into update mode. The
 * form stays frozen while this happens, and every COM object it fetched is released afterwards.
 */
using System;
using CylaLia.ProcessForce.UI.EventHandlers.Abstract;
using CylaLia.ProcessForce.UI.UserFormEvents;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.UserForms.CommonMasterData;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.CommonMasterData;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Category;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Category
{
    [EnableEvent("DORBEFEN_Category")]
    class CategoryContextMenuEventHandler: CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {

      

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            

            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            // Only this menu gets extra handling; any other menu just runs the base behaviour.
            if (menuEvent.MenuUID == "DeleteRow")
            {
                Form form=menuEvent.CurrentForm;
                    var formDataSources = form.DataSources;
                    var dataTables = formDataSources.DataTables;

                    var dataTable = dataTables.Item("Data");
                    var dataRows = dataTable.Rows;

                    var deleteTable = dataTables.Item("Delete");
                    var deleteRows = deleteTable.Rows;

                    var userDataSources = formDataSources.UserDataSources;
                    var deletedRowUDS = userDataSources.Item("DeletedRow");
                    var formItems = form.Items;
                    var matrixItem = formItems.Item("DataMtx");
                    var matrix = matrixItem.Specific as SAPbouiCOM.Matrix;
                    var matrixCommonSettings = matrix.CommonSetting;

                try
                {
                    form.Freeze(true);

                    // Copies pending matrix edits into "Data" first, so the reload below does not
                    // discard them.
                    matrix.FlushToDataSource();
                    var deletedRowValue = deletedRowUDS.ValueEx;
                    // An empty or "-1" value means no row is recorded. Returning here still runs
                    // the finally block, so the form is unfrozen.
                    if (string.IsNullOrEmpty(deletedRowValue) || deletedRowValue == "-1")
                        return;
                    var deletedRowIndex = Convert.ToInt32(deletedRowValue);

                    // The code must be read before Remove, because afterwards the index points at
                    // the next row.
                    var code = dataTable.GetValue("OrgCode", deletedRowIndex).ToString();

                    dataRows.Remove(deletedRowIndex);

                    // The appended row is the last one, so its index is Count - 1. With 3 rows,
                    // the code goes into row 2.
                    deleteRows.Add(1);
                    deleteTable.SetValue("Code", deleteRows.Count - 1, code);

                    matrix.LoadFromDataSourceEx(false);
                    matrixCommonSettings.SetCellEditable(dataRows.Count, 1, true);

                    // Marking the form as changed lets the user save the deletion.
                    if (form.Mode== BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                    // Objects are released roughly in reverse order of how they were obtained.
                    Memory.ReleaseComObject(matrixCommonSettings);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(matrixItem);
                    Memory.ReleaseComObject(formItems);
                    Memory.ReleaseComObject(deletedRowUDS);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(deleteRows);
                    Memory.ReleaseComObject(deleteTable);
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(formDataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            
        }
    }
}
