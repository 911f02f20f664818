/*
 * Prepares the rows of a manufacturing order's resource grid for display.
 * FillDynamiclyResourceGrid walks the grid's rows held as XML. For each row that has a resource
 * code, it writes readable duration and date-time strings into display columns and, when that
 * column exists, a joined list of distribution rule codes. It then fetches the names of all
 * collected resources in one query and writes them back. FormatDuration and DisplayDateTimeString
 * do the formatting, and ClearAllDataTables empties the form's three grid data tables.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DataTable = SAPbouiCOM.DataTable;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// The class holds no instance state; every member shown is static and works only on what is
    /// passed in.
    /// </summary>
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Updates the rows of dt in place. Row values are read and written through
        /// DataTableDbDataSourceTools, and the document is passed by ref on to UpdateDocument at
        /// the end.
        /// </summary>
        internal static void FillDynamiclyResourceGrid(ref XDocument dt)
        {
            // The OcrCodeDS column is filled only when some cell in the document already names it,
            // so grids without that column skip the distribution rule step.
            bool hasDistributionRuleColumn = dt.Descendants("Cell").Any(p => p.Element("ColumnUid").Value == "OcrCodeDS");

            // Keys are the distinct resource codes found in the rows; values stay empty until the
            // name query fills them.
            Dictionary<string, string> resources = new Dictionary<string, string>();
            foreach (XElement row in dt.Descendants("Row"))
            {
                string resourceCode = DataTableDbDataSourceTools.GetCellValue(row, "U_RscCode");
                // Rows with an empty resource code are left untouched, including their date and
                // duration columns.
                if (!string.IsNullOrEmpty(resourceCode))
                {
                    // The guard keeps a code that appears on several rows from throwing on a
                    // duplicate Add.
                    if (!resources.ContainsKey(resourceCode))
                    {
                        resources.Add(resourceCode, string.Empty);
                    }

                    // Each date is paired with an integer time in HHMM form, which
                    // DisplayDateTimeString splits into hours and minutes.
                    DateTime? queueStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_QueueStartDate");
                    int queueStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_QueueStartTime");
                    DateTime? queueEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_QueueEndDate");
                    int queueEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_QueueEndTime");
                    DateTime? setupStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_SetupStartDate");
                    int setupStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_SetupStartTime");
                    DateTime? setupEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_SetupEndDate");
                    int setupEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_SetupEndTime");
                    DateTime? runStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_RunStartDate");
                    int runStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_RunStartTime");
                    DateTime? runEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_RunEndDate");
                    int runEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_RunEndTime");
                    DateTime? stockStartDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_StockStartDate");
                    int stockStartTime = DataTableDbDataSourceTools.GetIntValue(row, "U_StockStartTime");
                    DateTime? stockEndDate = DataTableDbDataSourceTools.GetCellDateTimeValue(row, "U_StockEndDate");
                    int stockEndTime = DataTableDbDataSourceTools.GetIntValue(row, "U_StockEndTime");

                    // Stored second counts become hour-based text; for example 90061 seconds is 1
                    // day 1:01:01 and shows as "25:01:01".
                    string totalSeconds = FormatDuration(TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_TotalSeconds"))));
                    string queueTotal = FormatDuration(TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_QueueTotal"))));
                    string setupTotal = FormatDuration(TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_SetupTotal"))));
                    string runTotal = FormatDuration(TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_RunTotal"))));
                    string stockTotal = FormatDuration(TimeSpan.FromSeconds(Convert.ToInt32(DataTableDbDataSourceTools.GetCellValue(row, "U_StockTotal"))));

                    if (hasDistributionRuleColumn)
                    {
                        string[] distributionRules =
                        {
                            DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode").Trim(),
                            DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode2").Trim(),
                            DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode3").Trim(),
                            DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode4").Trim(),
                            DataTableDbDataSourceTools.GetCellValue(row, "U_OcrCode5").Trim()
                        };
                        // Codes are trimmed before blanks are dropped; for example "A", " ", "B",
                        // "", "" becomes "A; B".
                        string distributionRuleText = string.Join("; ", distributionRules.Where(code => !string.IsNullOrEmpty(code)));
                        DataTableDbDataSourceTools.SetCellValue(row, "OcrCodeDS", distributionRuleText);
                    }

                    // The cast is needed because DisplayDateTimeString is typed to return object,
                    // although each of its paths returns a string.
                    string queueStart = (string)DisplayDateTimeString(queueStartDate, queueStartTime);
                    string queueEnd = (string)DisplayDateTimeString(queueEndDate, queueEndTime);
                    string setupStart = (string)DisplayDateTimeString(setupStartDate, setupStartTime);
                    string setupEnd = (string)DisplayDateTimeString(setupEndDate, setupEndTime);
                    string runStart = (string)DisplayDateTimeString(runStartDate, runStartTime);
                    string runEnd = (string)DisplayDateTimeString(runEndDate, runEndTime);
                    string stockStart = (string)DisplayDateTimeString(stockStartDate, stockStartTime);
                    string stockEnd = (string)DisplayDateTimeString(stockEndDate, stockEndTime);

                    DataTableDbDataSourceTools.SetCellValue(row, "TotalSeconds", totalSeconds);
                    DataTableDbDataSourceTools.SetCellValue(row, "QueueTotal", queueTotal);
                    DataTableDbDataSourceTools.SetCellValue(row, "SetupTotal", setupTotal);
                    DataTableDbDataSourceTools.SetCellValue(row, "RunTotal", runTotal);
                    DataTableDbDataSourceTools.SetCellValue(row, "StockTotal", stockTotal);
                    DataTableDbDataSourceTools.SetCellValue(row, "QueueStart", queueStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "QueueEnd", queueEnd);
                    DataTableDbDataSourceTools.SetCellValue(row, "SetupStart", setupStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "SetupEnd", setupEnd);
                    DataTableDbDataSourceTools.SetCellValue(row, "RunStart", runStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "RunEnd", runEnd);
                    DataTableDbDataSourceTools.SetCellValue(row, "StockStart", stockStart);
                    DataTableDbDataSourceTools.SetCellValue(row, "StockEnd", stockEnd);
                }
            }

            // The dictionary is never null here, so the condition only skips the query when no row
            // carried a resource code.
            if (resources != null && resources.Keys.Any())
            {
                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "@DORBEFEN_ORSC";
                queryManager.SetSimpleResultFields(new string[] { "U_RscCode", "U_RscName" });
                queryManager.SetSimpleWhereFields(new string[] { "U_RscCode" });
                // All collected codes go in one parameter built by GenerateSqlInStatment and are
                // matched against U_RscCode, so one query covers every row.
                using (CTRecordset recordset = queryManager.ExecuteSimpleParameters(string.Empty, new object[] { QueryManager.GenerateSqlInStatment<string>(resources.Keys) }))
                {
                    for (int index = 0; index < recordset.RecordCount; index++)
                    {
                        // Field 0 is the code and field 1 the name, in the order given to
                        // SetSimpleResultFields. Codes the query does not return keep their empty
                        // name.
                        resources[recordset.Fields.Item(0).Value] = recordset.Fields.Item(1).Value;
                        recordset.MoveNext();
                    }
                }
                // The code-to-name map is handed to UpdateDocument together with the key column
                // U_RscCode and the target column RresourceName.
                DataTableDbDataSourceTools.UpdateDocument(ref dt, "U_RscCode", "RresourceName", resources);
            }
        }

        private static string FormatDuration(TimeSpan duration)
        {
            // Days are folded into the hour count, so durations of a day or more show hours above
            // 24 instead of a day part. Minutes and seconds are padded to two digits.
            return string.Format("{0}:{1:D2}:{2:D2}", duration.Days * 24 + duration.Hours, duration.Minutes, duration.Seconds);
        }

        /// <summary>
        /// Combines the date part of _startDate with an HHMM integer time and formats the result.
        /// It returns an empty string when there is no date.
        /// </summary>
        internal static object DisplayDateTimeString(object _startDate, object _starttime)
        {
            // A null DateTime? arrives here as null after boxing, so a missing date gives empty
            // text, whatever the time.
            if (_startDate == null)
            {
                return string.Empty;
            }

            DateTime startDate = (DateTime)_startDate;
            int time = Convert.ToInt32(_starttime);
            // For 1430 this gives minutes 30 and hours 14. A value such as 2460 yields hours 24
            // and minutes 60, which the DateTime constructor rejects with
            // ArgumentOutOfRangeException.
            int minutes = time % 100;
            int hours = (time - minutes) / 100;
            // Seconds are always zero, and any time of day on the incoming date is replaced by the
            // decoded hours and minutes.
            DateTime dateTime = new DateTime(startDate.Year, startDate.Month, startDate.Day, hours, minutes, 0);
            // A date of 0001-01-01 with time 0 equals DateTime.MinValue and is shown as empty.
            if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
            {
                return string.Empty;
            }

            // The pattern comes from the configuration and is applied with the invariant culture,
            // so separators and names do not follow the user's culture.
            return dateTime.ToString(ConfigurationHolder.Configuration[""].DateTimeFomrat, CultureInfo.InvariantCulture);
        }

        public static void ClearAllDataTables(Form frm)
        {
            // All three tables are looked up by their UIDs before any of them is cleared. Only
            // their rows are removed, and their columns remain.
            DataTable operationResourceTable = frm.DataSources.DataTables.Item("OprRscGrdDT");
            DataTable resourcePropertyTable = frm.DataSources.DataTables.Item("ResPropDT");
            DataTable operationPropertyTable = frm.DataSources.DataTables.Item("OperPrpDT");
            resourcePropertyTable.Rows.Clear();
            operationResourceTable.Rows.Clear();
            operationPropertyTable.Rows.Clear();
        }
    }
}
