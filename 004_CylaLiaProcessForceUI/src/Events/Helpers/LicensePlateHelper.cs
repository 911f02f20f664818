/*
 * Static helpers for a licence plate form, built on SAP Business One's UI and DI APIs. Two lookups
 * return the position of a batch or serial row in a licence plate document by matching plate code,
 * item code and row code. The other methods move rows between the form's BatchNumbers and
 * SerialNumbers DataTables and the @DORBEFEN_LPL2 and @DORBEFEN_LPL3 DBDataSources. The DataTables
 * act as a view filtered to the item line selected in the Items matrix, so edits must be written
 * back before that view is reloaded.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.LicencePlate;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    public static class LicensePlateHelper
    {
        /// <summary>
        /// Returns -1 only for a null document. Otherwise it counts rows until one matches all
        /// three codes, so a match on the second row gives 1. If no row matches, the loop runs to
        /// the end and the result equals the number of rows.
        /// </summary>
        public static int GetBatchNumbersRowNumber(ILicencePlate licensePlateUDO, dynamic lplCode, dynamic lplItmsCode, dynamic lplBatchNumCode)
        {
            int rowNum = -1;
            if (licensePlateUDO != null)
            {
                rowNum = 0;
                foreach (var row in licensePlateUDO.BatchNumbers)
                {
                    // The item and batch codes arrive as dynamic values and are cast to int before
                    // comparing; the plate code is compared as passed.
                    if (row.U_LplCode.Equals(lplCode) && row.U_LplItmsCode.Equals((int)lplItmsCode) && row.U_LplBatchNumCode.Equals((int)lplBatchNumCode))
                        break;

                    rowNum++;
                }
            }
            return rowNum;
        }

        /// <summary>
        /// Same search as the batch lookup, over the serial rows, matching the serial code instead
        /// of the batch code.
        /// </summary>
        public static int GetSerialNumbersRowNumbers(ILicencePlate licensePlateUDO, dynamic lplCode, dynamic lplItmsCode, dynamic lplSerialNumCode)
        {
            int rowNum = -1;
            if (licensePlateUDO != null)
            {
                rowNum = 0;
                foreach (var row in licensePlateUDO.SerialNumbers)
                {
                    if (row.U_LplCode.Equals(lplCode) && row.U_LplItmsCode.Equals((int)lplItmsCode) && row.U_LplSerialNumCode.Equals((int)lplSerialNumCode))
                        break;

                    rowNum++;
                }
            }
            return rowNum;
        }

        /// <summary>
        /// Optionally writes the current DataTable contents back to the DBDataSources, then reloads
        /// both DataTables with only the rows for the selected item line.
        /// </summary>
        public static void RefreshSelectedItem(SAPbouiCOM.Form form,bool saveDataToDbDataSource)
        {
           SAPbouiCOM.DataTable batchDataTable = form.DataSources.DataTables.Item("BatchNumbers");
           SAPbouiCOM.DataTable serialDataTable = form.DataSources.DataTables.Item("SerialNumbers");

           SAPbouiCOM.DBDataSource mainDBDs = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL1");
            
           SAPbouiCOM.DBDataSource batchNumbersDBDs= form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");
           SAPbouiCOM.DBDataSource serialNumbersDBDs = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");

            // Writing back first keeps edits made for the previously shown item from being lost
            // when the tables are cleared below.
            if (saveDataToDbDataSource)
            {
                List<string> lplHeaderBatchNeededFields = new List<string>() { "U_LplCode", "U_LplItmsCode", "U_LplBatchNumCode", "U_BatchNum", "U_Qty" };
                CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(batchDataTable,
                                                                             batchNumbersDBDs, lplHeaderBatchNeededFields);

                List<string> lplHeaderSerialNeededFields = new List<string>() { "U_LplCode", "U_LplItmsCode", "U_LplSerialNumCode", "U_SysSerial" };
                CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(serialDataTable,
                                                                              serialNumbersDBDs, lplHeaderSerialNeededFields);
            }

            // Clearing prevents the reload from appending to rows already shown.
            batchDataTable.Rows.Clear();
            serialDataTable.Rows.Clear();

            int row = ((SAPbouiCOM.Matrix)form.Items.Item("Items").Specific).GetNextSelectedRow();

            Dictionary<string, string> filterFields = new Dictionary<string, string>();
            // Matrix rows are 1-based and DBDataSource offsets are 0-based, so selected row 3
            // reads offset 2.
            filterFields.Add("U_LplItmsCode", mainDBDs.GetValue("U_LplItmsCode", row - 1).Trim());

            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(batchDataTable, batchNumbersDBDs, filterFields);
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(serialDataTable, serialNumbersDBDs, filterFields);
        }

        /// <summary>
        /// Writes both DataTables to their DBDataSources. When clearDataTables is true, each table
        /// is emptied after its copy.
        /// </summary>
        private static void SaveAllDataTablesToDbDataSource(SAPbouiCOM.Form form,bool clearDataTables=false)
        {
            #region Batch DataTable to DbDataSource

            SAPbouiCOM.DataTable dataTable = form.DataSources.DataTables.Item("BatchNumbers");
            SAPbouiCOM.DBDataSource dBDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL2");

            List<string> lplHeaderBatchNeededFields = new List<string>() { "U_LplCode", "U_LplItmsCode", "U_LplBatchNumCode", "U_BatchNum" };
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable,
                                                                         dBDataSource, lplHeaderBatchNeededFields);

            if (clearDataTables==true)
                dataTable.Rows.Clear();
            #endregion

            #region Serial DataTable to DbDataSource

            SAPbouiCOM.DataTable serialDataTable = form.DataSources.DataTables.Item("SerialNumbers");
            SAPbouiCOM.DBDataSource serialDBDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_LPL3");

            List<string> lplHeaderSerialNeededFields = new List<string>() { "U_LplCode", "U_LplItmsCode", "U_LplSerialNumCode", "U_SysSerial" };
            CylaLia.Core.UI.Tools.DataTableDbDataSourceTools.CopyDataTableToDBDataSource(serialDataTable,
                                                                          serialDBDataSource, lplHeaderSerialNeededFields);

            if (clearDataTables == true)
                serialDataTable.Rows.Clear();
            #endregion
        }
    }
}
