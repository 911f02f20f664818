/*
 * Deletes a row of the Qualification form's matrix when the DeleteRow context menu item is chosen.
 * The row index comes from the DeletedRow user data source, which
 * QualificationContextMenuInitializer fills before the menu opens; "-1" means there is nothing to
 * delete. The row's OrgCode is moved from the Data table into the Delete table and the matrix is
 * reloaded. The form is then put into update mode, so the save handler in
 * QualificationEventHandler runs on the next press of item "1".
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Misc;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Qualification;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Qualification
{
    [EnableEvent("DORBEFEN_QCQual")]
    class QualificationContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow")
            {
                Form form = menuEvent.CurrentForm;
                SAPbouiCOM.DataSource dataSources = form.DataSources;
                SAPbouiCOM.DataTables dataTables = dataSources.DataTables;
                SAPbouiCOM.DataTable dataTableData = dataTables.Item("Data");
                SAPbouiCOM.DataRows dataRowsData = dataTableData.Rows;
                SAPbouiCOM.DataTable dataTableDeleted = dataTables.Item("Delete");
                SAPbouiCOM.DataRows dataRowsDeleted = dataTableDeleted.Rows;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("DeletedRow");
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item itemDataMatrix = items.Item("DataMtx");
                SAPbouiCOM.Matrix dataMatrix = itemDataMatrix.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.CommonSetting dataMatrixCommonSetting = dataMatrix.CommonSetting;
                try
                {
                    form.Freeze(true);

                    // Matrix edits are flushed first, otherwise the reload below would overwrite
                    // unsaved cell values with the older table contents.
                    dataMatrix.FlushToDataSource();

                    string rowNoStr = userDataSource.ValueEx;
                    // An early return here still runs the finally block, so the form is unfrozen
                    // and every COM object is released.
                    if (String.IsNullOrEmpty(rowNoStr) || rowNoStr == "-1")
                        return;

                    // The stored index is already 0-based: right-clicking matrix row 3 stores "2",
                    // which removes the third row of Data.
                    int rowNo = Convert.ToInt32(rowNoStr);
                    // The code is read before Remove, because afterwards the same index points at
                    // the next row.
                    var valueDB = dataTableData.GetValue("OrgCode", rowNo).ToString();
                    dataRowsData.Remove(rowNo);
                    dataRowsDeleted.Add();
                    // Count - 1 is the index of the row just added, for example 0 for the first
                    // deletion since the last clear.
                    dataTableDeleted.SetValue("Code", dataRowsDeleted.Count - 1, valueDB);
                    dataMatrix.LoadFromDataSourceEx(false);
                    // Matrix rows are 1-based, so row Count is the last row after the reload; its
                    // first column is made editable.
                    dataMatrixCommonSetting.SetCellEditable(dataRowsData.Count, 1, true);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(dataMatrixCommonSetting);
                    Memory.ReleaseComObject(dataMatrix);
                    Memory.ReleaseComObject(itemDataMatrix);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataRowsDeleted);
                    Memory.ReleaseComObject(dataTableDeleted);
                    Memory.ReleaseComObject(dataRowsData);
                    Memory.ReleaseComObject(dataTableData);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
