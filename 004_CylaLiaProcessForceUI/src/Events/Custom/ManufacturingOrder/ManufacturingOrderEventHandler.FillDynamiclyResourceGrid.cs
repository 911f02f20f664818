/*
 * Fills the display columns of an SAP Business One UI DataTable that holds manufacturing order
 * resource rows, changing the table in place. For each row with a resource code, it reads the raw
 * date, time and seconds fields, turns them into display strings and writes them back into other
 * columns of the same row, together with the resource name. The distribution-code summary column
 * is filled only when the table has an OcrCodeDS column. Every other column named here must exist
 * in the table the caller passes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Rows with an empty U_RscCode are skipped and keep whatever their display columns already
        /// held.
        /// </summary>
        internal static void FillDynamiclyResourceGrid(SAPbouiCOM.DataTable dt)
        {
            // Checks once, before the loop, whether the optional OcrCodeDS column exists.
            // Columns.Item throws when the column is missing, and the empty catch turns that into
            // ocrCodeExist staying false.
            bool ocrCodeExist = false;
            try
            {
                dt.Columns.Item("OcrCodeDS");
                ocrCodeExist = true;
            }
            catch
            {
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string resource = dt.GetValue("U_RscCode", i);
                if (false == string.IsNullOrEmpty(resource))
                {
                    string item = string.Empty;
                    ItemUtils.Technology.GetResourceName(item, resource);
                    // Each stage (queue, setup, run, stock) is read as a date plus a separate
                    // integer time. Each pair is later joined by DisplayDateTimeString into a
                    // single display value.
                    DateTime? scheduledStart = dt.GetValue("U_QueueStartDate", i);
                    int scheduledStartTime = Convert.ToInt32(dt.GetValue("U_QueueStartTime", i));
                    DateTime? scheduledEnd = dt.GetValue("U_QueueEndDate", i);
                    int scheduledEndTime = Convert.ToInt32(dt.GetValue("U_QueueEndTime", i));
                    DateTime? setupStart = dt.GetValue("U_SetupStartDate", i);
                    int setupStartTime = Convert.ToInt32(dt.GetValue("U_SetupStartTime", i));
                    DateTime? setupEnd = dt.GetValue("U_SetupEndDate", i);
                    int setupEndTime = Convert.ToInt32(dt.GetValue("U_SetupEndTime", i));
                    DateTime? runStart = dt.GetValue("U_RunStartDate", i);
                    int runStartTime = Convert.ToInt32(dt.GetValue("U_RunStartTime", i));
                    DateTime? runEnd = dt.GetValue("U_RunEndDate", i);
                    int runEndTime = Convert.ToInt32(dt.GetValue("U_RunEndTime", i));
                    DateTime? stockStart = dt.GetValue("U_StockStartDate", i);
                    int stockStartTime = Convert.ToInt32(dt.GetValue("U_StockStartTime", i));
                    DateTime? stockEnd = dt.GetValue("U_StockEndDate", i);
                    int stockEndTime = Convert.ToInt32(dt.GetValue("U_StockEndTime", i));

                    // Stored durations are whole seconds. Convert.ToInt32 throws if a value cannot
                    // be converted to an int.
                    TimeSpan totalSeconds = TimeSpan.FromSeconds(Convert.ToInt32(dt.GetValue("U_TotalSeconds", i)));
                    TimeSpan queueTotal = TimeSpan.FromSeconds(Convert.ToInt32(dt.GetValue("U_QueueTotal", i)));
                    TimeSpan setupTotal = TimeSpan.FromSeconds(Convert.ToInt32(dt.GetValue("U_SetupTotal", i)));
                    TimeSpan runTotal = TimeSpan.FromSeconds(Convert.ToInt32(dt.GetValue("U_RunTotal", i)));
                    TimeSpan stockTotal = TimeSpan.FromSeconds(Convert.ToInt32(dt.GetValue("U_StockTotal", i)));

                    // Hours are shown as Days * 24 + Hours, so durations longer than a day do not
                    // wrap. For example, 90061 seconds is 1 day, 1 hour, 1 minute and 1 second,
                    // which formats as "25:01:01". Minutes and seconds are zero-padded to two
                    // digits and hours are not.
                    string totalSecondsForm = string.Format("{0}:{1:D2}:{2:D2}", (totalSeconds.Days * 24 + totalSeconds.Hours), totalSeconds.Minutes, totalSeconds.Seconds);
                    string scheduledQueueForm = string.Format("{0}:{1:D2}:{2:D2}", (queueTotal.Days * 24 + queueTotal.Hours), queueTotal.Minutes, queueTotal.Seconds);

                    string scheduledSetupSum = string.Format("{0}:{1:D2}:{2:D2}", (setupTotal.Days * 24 + setupTotal.Hours), setupTotal.Minutes, setupTotal.Seconds);
                    string scheduledRunSum = string.Format("{0}:{1:D2}:{2:D2}", (runTotal.Days * 24 + runTotal.Hours), runTotal.Minutes, runTotal.Seconds);
                    string scheduledstockSum = string.Format("{0}:{1:D2}:{2:D2}", (stockTotal.Days * 24 + stockTotal.Hours), stockTotal.Minutes, stockTotal.Seconds); ;

                    // Runs only when the probe above found the OcrCodeDS column. Otherwise
                    // SetValue on that column would fail for every row.
                    if (ocrCodeExist)
                    {
                        // Trimming turns a value that is only whitespace into an empty string, so
                        // the checks below skip it.
                        var ocrCode = dt.GetValue("U_OcrCode", i).Trim();
                        var ocrCode2 = dt.GetValue("U_OcrCode2", i).Trim();
                        var ocrCode3 = dt.GetValue("U_OcrCode3", i).Trim();
                        var ocrCode4 = dt.GetValue("U_OcrCode4", i).Trim();
                        var ocrCode5 = dt.GetValue("U_OcrCode5", i).Trim();
                        // Builds a "; "-separated list of the non-empty codes, in order from
                        // U_OcrCode to U_OcrCode5, with no leading or trailing separator. For
                        // example, "A", "", "B", "", "C" gives "A; B; C", and five empty codes
                        // give an empty string.
                        var OcrCodeDS = string.Empty;
                        if (!string.IsNullOrEmpty((string)ocrCode))
                        {
                            OcrCodeDS += ocrCode;
                        }

                        // The separator is added only when something was already appended, so a
                        // leading empty code does not leave a stray "; ".
                        if (!string.IsNullOrEmpty((string)ocrCode2))
                        {
                            if (!string.IsNullOrEmpty(OcrCodeDS))
                                OcrCodeDS += "; " + ocrCode2;
                            else
                                OcrCodeDS += ocrCode2;
                        }


                        if (!string.IsNullOrEmpty((string)ocrCode3))
                        {
                            if (!string.IsNullOrEmpty(OcrCodeDS))
                                OcrCodeDS += "; " + ocrCode3;
                            else
                                OcrCodeDS += ocrCode3;
                        }



                        if (!string.IsNullOrEmpty((string)ocrCode4))
                        {
                            if (!string.IsNullOrEmpty(OcrCodeDS))
                                OcrCodeDS += "; " + ocrCode4;
                            else
                                OcrCodeDS += ocrCode4;
                        }



                        if (!string.IsNullOrEmpty((string)ocrCode5))
                        {
                            if (!string.IsNullOrEmpty(OcrCodeDS))
                                OcrCodeDS += "; " + ocrCode5;
                            else
                                OcrCodeDS += ocrCode5;
                        }
                        dt.SetValue("OcrCodeDS", i, OcrCodeDS);
                    }
                    // Each date is combined with its time into one display string. The result is
                    // cast to string before it is written to the table.
                    string scheduledStartStr = (string)DisplayDateTimeString(scheduledStart, scheduledStartTime);
                    string scheduledEndStr = (string)DisplayDateTimeString(scheduledEnd, scheduledEndTime);
                    string setupStartStr = (string)DisplayDateTimeString(setupStart, setupStartTime);
                    string setupEndStr = (string)DisplayDateTimeString(setupEnd, setupEndTime);
                    string runStartStr = (string)DisplayDateTimeString(runStart, runStartTime);
                    string runEndStr = (string)DisplayDateTimeString(runEnd, runEndTime);
                    string stockStartStr = (string)DisplayDateTimeString(stockStart, stockStartTime);
                    string stockEndStr = (string)DisplayDateTimeString(stockEnd, stockEndTime);

                    // The resource name is written to the column named RresourceName, which is a
                    // different column from the U_RscCode source.
                    dt.SetValue("RresourceName", i, ItemUtils.Technology.GetResourceName(item, resource));
                    // The formatted duration strings go into separate text columns, leaving the U_
                    // seconds columns unchanged.
                    dt.SetValue("TotalSeconds", i, totalSecondsForm);

                    dt.SetValue("QueueTotal", i, scheduledQueueForm);
                    dt.SetValue("SetupTotal", i, scheduledSetupSum);
                    dt.SetValue("RunTotal", i, scheduledRunSum);
                    dt.SetValue("StockTotal", i, scheduledstockSum);

                    // Start and end display values go into their own columns, again leaving the U_
                    // date and time source columns untouched.
                    dt.SetValue("QueueStart", i, scheduledStartStr);
                    dt.SetValue("QueueEnd", i, scheduledEndStr);
                    dt.SetValue("SetupStart", i, setupStartStr);
                    dt.SetValue("SetupEnd", i, setupEndStr);
                    dt.SetValue("RunStart", i, runStartStr);
                    dt.SetValue("RunEnd", i, runEndStr);
                    dt.SetValue("StockStart", i, stockStartStr);
                    dt.SetValue("StockEnd", i, stockEndStr);
                }


            }
        }
    }
}
