/*
 * Moves the condition properties of one routing operation resource between a form DBDataSource and
 * an editing DataTable, in both directions. FillOperationResourcePropertiesDataTable picks the
 * data source rows whose routing, operation and resource codes match the arguments and copies them
 * into table rows. It also adds each property's name through GetResourcePropertyName.
 * SaveOperationResourcePropertiesToDataSource pairs each table row with a data source row by those
 * three codes plus the property code and writes the edited condition columns back. The save relies
 * on the key columns that the fill put into the table.
 */
using System;
using System.Globalization;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class RoutingHelper
    {
        /// <summary>
        /// Copies the property rows of one routing operation resource from the data source into the
        /// editing table. Any exception ends the copy and is passed on, and rows already added stay in the
        /// table.
        /// </summary>
        public static void FillOperationResourcePropertiesDataTable(
            string routingCode,
            int routingOperationCode,
            int routingOperationResourceCode,
            DBDataSource fromDbDataSource,
            DataTable toDataTable)
        {
            try
            {
                // Counts the table rows added so far, kept apart from i because skipped data
                // source rows leave no table row. For example, if data source rows 0 and 2 match,
                // they become table rows 0 and 1.
                int j = 0;

                // Stamps the last data source row with the current keys and an EQ condition type,
                // so the filter below picks it up and it shows in the table like the other rows.
                fromDbDataSource.SetValue("U_RtgCode", fromDbDataSource.Size - 1, routingCode);
                fromDbDataSource.SetValue("U_RtgOprCode", fromDbDataSource.Size - 1, routingOperationCode.ToString());
                fromDbDataSource.SetValue("U_RtgOprRscCode", fromDbDataSource.Size - 1, routingOperationResourceCode.ToString());
                fromDbDataSource.SetValue("U_PrpConType", fromDbDataSource.Size - 1, "EQ");

                for (int i = 0; i < fromDbDataSource.Size; i++)
                {
                    string rtgCode = fromDbDataSource.GetValue("U_RtgCode", i).TrimEnd();
                    // Convert.ToInt32 throws on a blank or non-numeric code, which ends the copy
                    // through the catch below.
                    int rtgOprCode = Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprCode", i));
                    int rtgOprRscCode = Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprRscCode", i));

                    if (rtgCode == routingCode &&
                        rtgOprCode == routingOperationCode &&
                        rtgOprRscCode == routingOperationResourceCode)
                    {
                        toDataTable.Rows.Add();
                        toDataTable.SetValue("U_RtgCode", j, fromDbDataSource.GetValue("U_RtgCode", i).TrimEnd());
                        toDataTable.SetValue("U_RtgOprCode", j, Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprCode", i)));
                        toDataTable.SetValue("U_RtgOprRscCode", j, Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprRscCode", i)));
                        string prpCode = fromDbDataSource.GetValue("U_PrpCode", i).TrimEnd();
                        toDataTable.SetValue("U_PrpCode", j, prpCode);
                        // The property name is looked up for each row rather than read from the
                        // data source.
                        toDataTable.SetValue("prpNamCol", j, GetResourcePropertyName(prpCode));
                        toDataTable.SetValue("conTypCol", j, fromDbDataSource.GetValue("U_PrpConType", i).TrimEnd());
                        // Parsed with the invariant culture so a value such as 1.5 reads the same
                        // whatever the machine's regional settings are.
                        toDataTable.SetValue("conValCol", j, Convert.ToDouble(fromDbDataSource.GetValue("U_PrpConValue", i), System.Globalization.CultureInfo.InvariantCulture));
                        toDataTable.SetValue("conVToCol", j, Convert.ToDouble(fromDbDataSource.GetValue("U_PrpConValueTo", i), System.Globalization.CultureInfo.InvariantCulture));
                        toDataTable.SetValue("conUoMCol", j, fromDbDataSource.GetValue("U_UnitOfMeasure", i));

                        // Incremented only after a row is filled, so j always points at the row
                        // just added by Rows.Add.
                        j = j + 1;
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw passes the exception on with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Writes the edited conditions back onto data source rows that match on routing,
        /// operation, resource and property code. Table rows with no data source match are dropped,
        /// and any exception ends the save and is passed on.
        /// </summary>
        public static void SaveOperationResourcePropertiesToDataSource(DataTable fromDataTable, DBDataSource toDbDataSource)
        {
            try
            {
                // Pairs every table row with the data source by a nested scan, so the work grows
                // with table rows times data source rows.
                for (int i = 0; i < fromDataTable.Rows.Count; i++)
                {
                    string rtgCode = fromDataTable.GetValue("U_RtgCode", i);
                    int rtgOprCode = Convert.ToInt32(fromDataTable.GetValue("U_RtgOprCode", i));
                    int rtgOprRscCode = Convert.ToInt32(fromDataTable.GetValue("U_RtgOprRscCode", i));
                    string prpCode = fromDataTable.GetValue("U_PrpCode", i);

                    for (int j = 0; j < toDbDataSource.Size; j++)
                    {
                        // Data source values are trimmed at the end before comparing, while the
                        // table values are compared as stored.
                        string toRtgCode = toDbDataSource.GetValue("U_RtgCode", j).TrimEnd();
                        int toRtgOprCode = Convert.ToInt32(toDbDataSource.GetValue("U_RtgOprCode", j));
                        int toRtgOprRscCode = Convert.ToInt32(toDbDataSource.GetValue("U_RtgOprRscCode", j));
                        string toPrpCode = toDbDataSource.GetValue("U_PrpCode", j).TrimEnd();

                        if (rtgCode == toRtgCode &&
                            rtgOprCode == toRtgOprCode &&
                            rtgOprRscCode == toRtgOprRscCode &&
                            prpCode == toPrpCode &&
                            !IsResourcePropertyRowEmpty(fromDataTable, i))
                        {
                            // The table values are written back as GetValue returns them, with no
                            // culture conversion here.
                            toDbDataSource.SetValue("U_PrpConType", j, fromDataTable.GetValue("conTypCol", i));
                            toDbDataSource.SetValue("U_PrpConValue", j, fromDataTable.GetValue("conValCol", i));
                            toDbDataSource.SetValue("U_PrpConValueTo", j, fromDataTable.GetValue("conVToCol", i));
                            toDbDataSource.SetValue("U_UnitOfMeasure", j, fromDataTable.GetValue("conUoMCol", i));

                            // Stops at the first matching data source row, so a duplicate key
                            // further down is never updated.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
