/*
 * Opens the additional batch details form for an item's batch. It first resolves the batch's
 * system number. It then queries the @DORBEFEN_OABT table on the item code and that number for the
 * record's Code, and passes that Code to the form opener. When no system number is found it
 * returns false without running the query.
 */
using System;

namespace CylaLia.ProcessForce.Tools.Batches
{
    class UIBatchTools
    {
        public static bool OpenAdditionalBatchDetails(string itemCode, string batch)
        {
            try
            {
                string systemNumber = Tools.BatchTraceability.BatchTraceabilityDataRetriever.GetSystemNo("", itemCode, batch);
                if (string.IsNullOrEmpty(systemNumber))
                    return false;
                else
                {
                    CylaLia.Core.DI.Database.QueryManager qManager = new Core.DI.Database.QueryManager();
                    qManager.SimpleTableName = "@DORBEFEN_OABT";
                    qManager.SetSimpleResultFields(new string[1] { "Code" });
                    qManager.SetSimpleWhereFields(new string[2] { "U_ItemCode", "U_SysNumber" });
                    // Convert.ToInt32 throws if the system number is not numeric, and that
                    // exception reaches the caller.
                    using (CylaLia.Core.DI.Database.CTRecordset rs = qManager.ExecuteSimpleParameters("", new object[2] { itemCode, Convert.ToInt32(systemNumber) }))
                    {
                        string code = rs.Fields.Item("Code").Value;
                        ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_85", code, API.Core.ObjectTypes.BatchAdditionalDetails, false);
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace.
                throw;
            }          
        }
    }
}
