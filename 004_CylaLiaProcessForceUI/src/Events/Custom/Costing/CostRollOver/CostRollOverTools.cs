/*
 * Looks up an item's bill of materials code from a recordset, and checks whether every row of a UI
 * data table has a checking column other than blank or "N". The two static helpers share no state.
 */
using CylaLia.Core.DI.Database;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollOver
{
    class CostRollOverTools
    {
        public static string GetBillOfMaterialsCode(string itemCode)
        {
            CTRecordset rs = API.Tools.ItemUtils.Technology.GetBillOfMaterialCode("", itemCode);

            try
            {
                // With no rows the result is an empty string, not null; otherwise only the first
                // row's Code is read.
                return rs.RecordCount == 0 ? "" : rs.Fields.Item("Code").Value;
            }
            catch (Exception ex)
            {
                throw new Exception("Bill of Materials code retrieve failed.", ex);
            }
            finally
            {
                // Runs after both the return and the rethrow, so the recordset is released on
                // every path.
                rs.CleanMemory();
            }
        }

        public static bool GetCheckingStatus(SAPbouiCOM.DataTable data, string checkingColumn)
        {
            bool result = true;

            for (int dataIndex = 0; dataIndex < data.Rows.Count; dataIndex++)
            {
                string value = data.GetValue(checkingColumn, dataIndex).ToString();

                // The first blank or "N" makes the result false and ends the scan; an empty table
                // gives true.
                if (string.IsNullOrEmpty(value) || value == "N")
                {
                    result = false;
                    break;
                }
            }

            return result;
        }
    }
}
