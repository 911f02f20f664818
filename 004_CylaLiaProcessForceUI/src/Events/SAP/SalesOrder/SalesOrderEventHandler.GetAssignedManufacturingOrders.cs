/*
 * Reads the manufacturing orders assigned to one sales order from a query recordset and turns each
 * row into a transfer object. Rows are read in order by advancing the recordset after each one,
 * and the recordset's memory is released on every exit path.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Menu;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using System.Windows.Forms;
using CylaLia.ProcessForce.API;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.MRP;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Returns an empty list when nothing matches, and the rows mapped so far if an exception
        /// occurs.
        /// </summary>
        public static List<ManufacturingOrderDataTransferer> GetAssignedManufacturingOrders(int salesOrderDocEntry)
        {


            List<ManufacturingOrderDataTransferer> list = new List<ManufacturingOrderDataTransferer>();
            // The recordset is owned here and freed in the finally block.
            CylaLia.Core.DI.Database.CTRecordset rs = new MRPBaseQueries().GetListOfAssignedManufacturingOrdersForSalesOrder("", salesOrderDocEntry);
            try
            {
                int count = rs.RecordCount;
                if (count == 0)
                    return list;

                // i is a 1-based sequence number given to each object, while index only counts
                // rows.
                int i = 1;
                for (int index = 0; index < count; index++)
                {
                    // When parsing fails, TryParse writes the default value, so an unparsable
                    // quantity arrives as 0 rather than -1.
                    double plannedQty = -1;
                    double.TryParse(rs.Fields.Item(6).Value.ToString(), out plannedQty);

                    DateTime postingDate = DateTime.MinValue;
                    DateTime.TryParse(rs.Fields.Item(7).Value.ToString(), out postingDate);

                    int typeOfGeneration = -1;
                    int.TryParse(rs.Fields.Item(8).Value.ToString(), out typeOfGeneration);

                    // Columns are passed in the constructor's order, not the column order: 0, 4, 1
                    // as integers, then 2, 3, 5 as text.
                    list.Add(new ManufacturingOrderDataTransferer(
                        i,
                        Convert.ToInt32(rs.Fields.Item(0).Value),
                        Convert.ToInt32(rs.Fields.Item(4).Value),
                        Convert.ToInt32(rs.Fields.Item(1).Value),
                        rs.Fields.Item(2).Value.ToString(),
                        rs.Fields.Item(3).Value.ToString(),
                        rs.Fields.Item(5).Value.ToString(),
                        plannedQty,
                        postingDate,
                        typeOfGeneration,
                        rs.Fields.Item("U_IsViaMRP").Value.ToString() == "Y"
                         ));

                    // Without this call, every iteration would read the same row.
                    rs.MoveNext();
                    i++;
                }

                return list;

            }
            catch (Exception)
            {
                // The exception is swallowed.
                return list;
            }
            finally
            {
                rs.CleanMemory();
            }
        }
    }
}
