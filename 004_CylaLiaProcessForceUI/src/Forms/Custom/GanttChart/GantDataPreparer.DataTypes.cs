/*
 * Wraps query result fields in typed records for a Gantt chart: started-task rows, booked-time
 * rows and sales orders. It also joins a date with a time of day and holds three shared
 * string-to-string lookup maps.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    internal partial class GantDataPreparer
    {
        internal class PDCTask
        {
            public PDCTask(ICTFields fields)
            {
                DocEntry = fields.Item("U_BaseEntry").Value;
                RscCode = fields.Item("U_RscCode").Value;
                RscLineNum = fields.Item("U_RscLine").Value;
                EmplID = fields.Item("U_EmplID").Value;
                string w = fields.Item("Started").Value;
                // Anything other than "N" counts as started, compared case-insensitively, so "n"
                // also means not started.
                Working = !w.Equals("N", StringComparison.CurrentCultureIgnoreCase);
                // Start stays null for tasks that are not started; the start date and time fields
                // are read only for started tasks.
                if (Working)
                {
                    DateTime StartDate = fields.Item("U_StartDate").Value;
                    int StartTime = fields.Item("U_StartTime").Value;
                    Start = CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.GetDaateTimeFromQuery(StartDate, StartTime);
                }
            }
            public int DocEntry { get; set; }
            public string RscCode { get; set; }
            public bool Working { get; set; }
            public int RscLineNum { get; set; }
            public int EmplID { get; set; }
            public DateTime? Start { get; set; }
        }

        internal static DateTime GetDateTime(DateTime date, DateTime time)
        {
            // Takes the calendar day from the first value and the hour and minute from the second,
            // dropping seconds; a time of 14:37:52 gives 14:37:00 on the given day.
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }

        internal class BookedTimes
        {
            public BookedTimes(ICTFields fields)
            {
                DocEntry = fields.Item("DocEntry").Value;
                LineNum = fields.Item("U_LineNum").Value;
                // The first column is read by position, not by name, and taken as seconds; 5400
                // becomes 1 hour 30 minutes.
                Time = TimeSpan.FromSeconds(fields.Item(0).Value);
                RscCode = fields.Item("U_RscCode").Value;
                TimeType = fields.Item("U_TimeType").Value;
            }
            public int DocEntry { get; set; }
            public TimeSpan Time { get; set; }
            public string TimeType { get; set; }
            public int LineNum { get; set; }
            public string RscCode { get; set; }
        }

        internal class SalesOrder
        {
            public string CardCode { get; set; }
            public string CardName { get; set; }
            public int DocEntry { get; set; }
            public int DocNum { get; set; }
            public string Ref { get; set; }
        }

        /// <summary>
        /// These maps are static, so every instance of the preparer shares them for the life of the
        /// process; they start empty.
        /// </summary>
        private static Dictionary<string, string> _operations = new Dictionary<string, string>();
        private static Dictionary<string, string> _resources = new Dictionary<string, string>();
        private static Dictionary<string, string> _itemcodes = new Dictionary<string, string>();
    }
}
