using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // The drafts clean-up of ManufacturingOrderContextMenuEventHandler.37.cs (a repeat), which the stock
    // transfer request handler calls when its form closes.
    internal partial class ManufacturingOrderContextMenuEventHandler
    {
        internal static void DeleteTemporaryDrafts(bool request = false)
        {
            try
            {
                List<int> draftsToDelete = new List<int>();
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "ODRF";
                queryManager.SetSimpleResultFields(new string[] { "DocEntry" });
                queryManager.SetSimpleWhereFields(new string[] { "ObjType", "U_FromProduction", "DataSource" });

                // The query matches drafts of the requested object type that have U_FromProduction
                // equal to Y and DataSource equal to O.
                using (var recordset = queryManager.ExecuteSimpleParameters("", request ? ((int)BoObjectTypes.oInventoryTransferRequest).ToString() : ((int)BoObjectTypes.oStockTransfer).ToString(), "Y", "O"))
                {
                    // The record count is captured once as i, and j walks each row with MoveNext.
                    for (int i = recordset.RecordCount, j = 0; j < i; j++)
                    {
                        draftsToDelete.Add(recordset.Fields.Item("DocEntry").Value); recordset.MoveNext();
                    }
                }

                if (draftsToDelete.Count == 0)
                    return;

                var company = ConnectionHolder.GetCompany();


                // A single draft object is reused for every key. Each failure is reported on the
                // status bar without stopping the rest of the loop.
                StockTransfer draft = company.GetBusinessObject(BoObjectTypes.oStockTransferDraft) as StockTransfer;
                foreach (int i in draftsToDelete)
                {
                    try
                    {
                        draft.GetByKey(i);
                        // If GetByKey fails, Remove acts on whatever the object last held, and any
                        // error from it is reported through the status bar.
                        if (draft.Remove() != 0)
                        {
                            string error = company.GetLastErrorDescription();
                            ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {error}", BoMessageTime.bmt_Medium, true);
                        }
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {e}", BoMessageTime.bmt_Medium, true);
                    }
                }

            }
            catch (Exception e)
            {
                // Errors from the query or from getting the company are reported on the status bar
                // rather than thrown to the caller.
                ConnectionHolder.Application.SetStatusBarMessage($"DeleteTemporaryDrafts: {e}", BoMessageTime.bmt_Medium, true);
            }
        }
    }
}
