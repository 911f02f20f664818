/*
 * Prepares the data source's last row as a new resource row for the given routing and operation,
 * then copies every data source row of that routing and operation into a grid data table. The last
 * row gets the routing code, operation code, a next resource code and "FS" for all four rates, so
 * the copy loop that follows picks it up too. Matching uses the trimmed routing code and the
 * operation code read as an integer. Times and cycle capacity are parsed as doubles, and each
 * copied row also gets its resource name looked up from its resource code.
 */
using System;
using System.Globalization;
using CylaLia.Core;
using CylaLia.Core.UI.WinForms.DlhSoft;
using CylaLia.Core.UI.WPF;
using CylaLia.Core.UI.WPF.Filters;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Core.RoutingOperations;
using CylaLia.ProcessForce.API.Core.RoutingOperations.Interfaces;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.CostAccounting;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.Config;
using CylaLia.ProcessForce.UI.Events.Scheduling;
using CylaLia.ProcessForce.UI.Filters;
using CylaLiaProcessForce.UI.Activities;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;
using Path = System.IO.Path;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class RoutingHelper
    {
        /// <summary>
        /// Treats the data source's last row as the new row being added, so it must be stamped
        /// before the loop; otherwise it would not match the filter and would be missing from the
        /// grid.
        /// </summary>
        [Log]
        public static void FillOperationResourcesDataTable(string routingCode,int routingOperationCode,DBDataSource fromDbDataSource,DataTable toDataTable)
        {
            // Any exception ends the copy and is passed on to the caller; the grid may hold only part of the
            // operation's rows.
            try
            {
                // Counts the table rows written so far. Writing at this index after Rows.Add
                // relies on toDataTable starting empty, so that the added row is the one at index.
                int index = 0;

                fromDbDataSource.SetValue("U_RtgCode", fromDbDataSource.Size - 1, routingCode);
                fromDbDataSource.SetValue("U_RtgOprCode", fromDbDataSource.Size - 1, routingOperationCode.ToString());
                // The new row's resource code comes from GetNextRtgOprRscCodeValue, given this
                // same data source, routing code and operation code.
                fromDbDataSource.SetValue("U_RtgOprRscCode", fromDbDataSource.Size - 1, GetNextRtgOprRscCodeValue(fromDbDataSource,routingCode,routingOperationCode).ToString());
                // Only the new row gets these default rates; rows already in the data source keep
                // their stored rates.
                fromDbDataSource.SetValue("U_QueueRate", fromDbDataSource.Size - 1, "FS");
                fromDbDataSource.SetValue("U_SetupRate", fromDbDataSource.Size - 1, "FS");
                fromDbDataSource.SetValue("U_RunRate", fromDbDataSource.Size - 1, "FS");
                fromDbDataSource.SetValue("U_StockRate", fromDbDataSource.Size - 1, "FS");

                for (int i = 0; i < fromDbDataSource.Size; i++)
                {
                    // Trimmed before comparing. A padded value such as "R1  " would otherwise not
                    // equal "R1".
                    string localRoutingCode = fromDbDataSource.GetValue("U_RtgCode", i).TrimEnd();
                    // An empty or non-numeric operation code makes Convert.ToInt32 throw, which
                    // ends the copy.
                    if(Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprCode", i)) == routingOperationCode && localRoutingCode == routingCode)
                    {
                        toDataTable.Rows.Add();

                        toDataTable.SetValue("U_RtgCode", index,fromDbDataSource.GetValue("U_RtgCode", i).TrimEnd());
                        toDataTable.SetValue("U_RtgOprCode", index,Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprCode", i)));
                        toDataTable.SetValue("U_RtgOprRscCode",index,Convert.ToInt32(fromDbDataSource.GetValue("U_RtgOprRscCode", i)));

                        string rscCode = fromDbDataSource.GetValue("U_RscCode", i).TrimEnd();
                        toDataTable.SetValue("U_RscCode", index,rscCode);
                        toDataTable.SetValue("rscNamCol", index,API.Tools.ItemUtils.Technology.GetResourceName(String.Empty, rscCode));
                        toDataTable.SetValue("rscIsDCol", index,fromDbDataSource.GetValue("U_IsDefault",i).TrimEnd());
                        // Parsed with the invariant culture, so a dot is the decimal separator
                        // whatever the user's locale, e.g. "1.5" gives 1.5.
                        toDataTable.SetValue("rscQuTCol", index,Convert.ToDouble(fromDbDataSource.GetValue("U_QueueTime", i), System.Globalization.CultureInfo.InvariantCulture));
                        toDataTable.SetValue("rscSeTCol", index,Convert.ToDouble(fromDbDataSource.GetValue("U_SetupTime", i), System.Globalization.CultureInfo.InvariantCulture));
                        toDataTable.SetValue("rscRuTCol", index,Convert.ToDouble(fromDbDataSource.GetValue("U_RunTime", i), System.Globalization.CultureInfo.InvariantCulture));
                        toDataTable.SetValue("rscStTCol", index,Convert.ToDouble(fromDbDataSource.GetValue("U_StockTime", i), System.Globalization.CultureInfo.InvariantCulture));
                        toDataTable.SetValue("rscQuRCol", index,fromDbDataSource.GetValue("U_QueueRate",i).TrimEnd());
                        toDataTable.SetValue("rscSeRCol", index,fromDbDataSource.GetValue("U_SetupRate", i).TrimEnd());
                        toDataTable.SetValue("rscRuRCol", index,fromDbDataSource.GetValue("U_RunRate", i).TrimEnd());
                        toDataTable.SetValue("rscStRCol", index,fromDbDataSource.GetValue("U_StockRate", i).TrimEnd());
                        toDataTable.SetValue("rscRmkCol", index,fromDbDataSource.GetValue("U_Remarks",i).TrimEnd());
                        toDataTable.SetValue("rscHcaCol", index,fromDbDataSource.GetValue("U_HasCycles",i));
                        string cycleCapacityValue = fromDbDataSource.GetValue("U_CycleCap", i);
                        // Parsed the same way as the times, so an empty value throws here.
                        toDataTable.SetValue("rscccaCol", index,Convert.ToDouble(cycleCapacityValue, System.Globalization.CultureInfo.InvariantCulture));
                        // Advances only for matched rows, so the table stays packed. For example,
                        // if data source rows 0, 2 and 3 match, they become table rows 0, 1 and 2.
                        ++index;
                    }
                }
            }
            catch(Exception)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
    }
}
