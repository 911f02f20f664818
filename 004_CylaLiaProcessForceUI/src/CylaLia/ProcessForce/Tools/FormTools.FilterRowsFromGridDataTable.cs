/*
 * Reads saved grid filter records from GFL1 and returns the indexes of the grid's DataTable rows
 * that pass every usable record. Each record gives a one-based column, a rule code and one or two
 * values. A record is used only when its values suit its rule's group: onlyValue, bothValues or
 * noValue. The first used record picks rows from the whole table, and each later one can only
 * remove rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.GridFilter;
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Tools;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools
{
    partial class FormTools
    {
        public static List<Int32> FilterRowsFromGridDataTable(Grid grid)
        {
            DataTable dataTable = grid.DataTable;
            // An empty table returns at once, before any query is run.
            if (dataTable.Rows.Count == 0)
            {
                return new List<Int32>();
            }
            List<Int32> rowsIndex = new List<Int32>();
            Boolean anyRuleApplied = false;
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "GFL1";
            queryManager.SetSimpleResultFields("GridColumn", "FilterRule", "Value", "ValueTo");
            queryManager.SimpleWhereFields = new String[] { "UserCode", "FormID", "GridID" };
            // The four arguments fill UserCode, FormID and GridID in that order, so the records
            // come from one fixed form and grid.
            var filterDetails = queryManager.ExecuteSimpleParameters("", CylaLia.Core.Connection.ConnectionHolder.Company.UserSignature, "DORBEFEN_MORC", "morOrdrs");
            using (filterDetails)
                for (Int32 i = 0; i < filterDetails.RecordCount; i++)
                {
                    Int32 dataColumn = filterDetails.Fields.Item("GridColumn").Value;
                    Int32 filtrRule = filterDetails.Fields.Item("FilterRule").Value;
                    dynamic filterValue = filterDetails.Fields.Item("Value").Value;
                    dynamic filterValueTo = filterDetails.Fields.Item("ValueTo").Value;

                    // Example: a rule in bothValues whose ValueTo is empty fails here and is
                    // skipped, as is a noValue rule that has a Value.
                    dynamic filterResult = (onlyValue.Contains(filtrRule) && !String.IsNullOrEmpty(filterValue.ToString())) ||
                                            (bothValues.Contains(filtrRule) && !String.IsNullOrEmpty(filterValue.ToString()) && !String.IsNullOrEmpty(filterValueTo.ToString())) ||
                                            (noValue.Contains(filtrRule) && String.IsNullOrEmpty(filterValue.ToString()));
                    if (!filterResult)
                    {
                        // MoveNext must run before continue, or the loop would read the same
                        // record again on the next pass.
                        filterDetails.MoveNext();
                        continue;
                    }

                    dynamic currentValueFrom = GetDynamicValueFromQueryValue(dataTable, dataColumn, ref filterValue);
                     dynamic currentValueTo =GetDynamicValueFromQueryValue(dataTable, dataColumn, ref filterValueTo);

                    for (Int32 row = 0; row < dataTable.Rows.Count; row++)
                    {
                        // Only the first applied record scans every row. Every later record looks
                        // only at rows already kept, so the result is the set of rows that meet
                        // all applied rules.
                        if (!(!anyRuleApplied || rowsIndex.Contains(row))) continue;

                        // GetValue takes a zero-based column, so the stored column 1 reads column
                        // 0.
                        dynamic currentValue = dataTable.GetValue(dataColumn - 1, row);

                        bool meetsFilter = CheckIfValueMeetsFilter(filtrRule, currentValueFrom, currentValueTo, currentValue);
                        if (meetsFilter)
                        {
                            // The check keeps the list free of duplicate row indexes.
                            if (!rowsIndex.Contains(row))
                                rowsIndex.Add(row);
                        }
                        else if (rowsIndex.Contains(row))
                        {
                            rowsIndex.Remove(row);
                        }
                    }
                    // Set only after a record is applied, so skipped records never narrow the
                    // result.
                    anyRuleApplied = true;
                    filterDetails.MoveNext();
                }
            // If no record is applied, this list is empty rather than holding all rows.
            return rowsIndex;
        }
    }
}
