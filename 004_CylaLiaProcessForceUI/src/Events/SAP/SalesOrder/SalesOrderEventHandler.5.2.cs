/*
 * Reads the manufacturing orders assigned to a sales order, and finds a sales order's DocEntry
 * from its document number and series, through static helpers on an item event handler. The first
 * helper runs an MRP query and maps each row into a transfer object by column position. The second
 * runs a simple lookup on the ORDR table. On failure they return an empty or partial list, or -1,
 * instead of throwing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.MRP;
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    class SalesOrderEventHandler : ApplicationItemEvent
    {
        public static List<ManufacturingOrderDataTransferer> GetAssignedManufacturingOrders(int salesOrderDocEntry)
        {
            List<ManufacturingOrderDataTransferer> results = new List<ManufacturingOrderDataTransferer>();
            // The recordset is released in the finally block on every exit, including the early
            // return for zero rows.
            CTRecordset records = new MRPBaseQueries().GetListOfAssignedManufacturingOrdersForSalesOrder("", salesOrderDocEntry);
            try
            {
                int recordCount = records.RecordCount;
                if (recordCount == 0)
                {
                    return results;
                }
                // Numbering is 1-based per row, so the third order gets 3.
                int counter = 1;
                for (int i = 0; i < recordCount; i++)
                {
                    double plannedQuantity = -1;
                    // A failed TryParse overwrites the -1 with 0 (DateTime.MinValue for the date),
                    // so an unparsable field yields 0.
                    double.TryParse(records.Fields.Item(6).Value.ToString(), out plannedQuantity);
                    DateTime releaseDate = DateTime.MinValue;
                    DateTime.TryParse(records.Fields.Item(7).Value.ToString(), out releaseDate);
                    int status = -1;
                    int.TryParse(records.Fields.Item(8).Value.ToString(), out status);
                    results.Add(new ManufacturingOrderDataTransferer(counter, Convert.ToInt32(records.Fields.Item(0).Value), Convert.ToInt32(records.Fields.Item(4).Value),
                            Convert.ToInt32(records.Fields.Item(1).Value), records.Fields.Item(2).Value.ToString(), records.Fields.Item(3).Value.ToString(),
                            records.Fields.Item(5).Value.ToString(), plannedQuantity, releaseDate, status));
                    // Without advancing the cursor, every pass would re-read the first row.
                    records.MoveNext();
                    counter++;
                }
                return results;
            }
            catch (Exception)
            {
                // An exception partway through returns the orders mapped so far.
                return results;
            }
            finally
            {
                records.CleanMemory();
            }
        }

        public static int GetSalesOrderDocEntry(int docNum, int series)
        {
            try
            {
                QueryManager query = new QueryManager();
                query.SimpleTableName = "ORDR";
                query.SetSimpleResultFields(new string[] { "DocEntry" });
                query.SetSimpleWhereFields(new string[] { "DocNum", "Series" });
                // The parameters bind in the order of the where fields: docNum, then series.
                using (CTRecordset records = query.ExecuteSimpleParameters("", docNum, series))
                {
                    if (records.RecordCount == 0)
                        return -1;
                    // If several rows match, only the first row's DocEntry is returned.
                    return records.Fields.Item("DocEntry").Value;
                }
            }
            catch
            {
                return -1;
            }
        }
    }
}
