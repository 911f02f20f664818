/*
 * Builds the inputs for a resource-load grid: it narrows a list of manufacturing orders by the
 * user's ranges and status ticks, it turns a date span into day, week or month labels, and it
 * rebuilds the "RscLoad" data table so that each label becomes one grid column after the fixed
 * resource columns. GenerateAllTimeIntervals produces dd-MM-yyyy strings, and
 * CreateTimeIntervalColumns uses each string it is given as a column name.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        /// <summary>
        /// Each filter applies only when its setting is set. A zero number, an empty item code or
        /// DateTime.MinValue leaves that bound open, so default settings return the list unchanged.
        /// Bounds are inclusive.
        /// </summary>
        private List<API.Documents.ManufacturingOrder.IManufacturingOrder> FilterMors(List<API.Documents.ManufacturingOrder.IManufacturingOrder> mors)
        {
            if (inputSettings.DocumentNoFrom > 0)
                mors = mors.Where(x => x.DocNum >= inputSettings.DocumentNoFrom).ToList();
            if (inputSettings.DocumentNoTo > 0)
                mors = mors.Where(x => x.DocNum <= inputSettings.DocumentNoTo).ToList();
            if (!String.IsNullOrEmpty(inputSettings.ItemFrom))
                mors = mors.Where(x => String.Compare(x.U_ItemCode, inputSettings.ItemFrom) >= 0).ToList();
            if (!String.IsNullOrEmpty(inputSettings.ItemTo))
                mors = mors.Where(x => String.Compare(x.U_ItemCode, inputSettings.ItemTo) <= 0).ToList();
            if (inputSettings.RequiredDateFrom != DateTime.MinValue)
                mors = mors.Where(x => x.U_RequiredDate.Date >= inputSettings.RequiredDateFrom.Date).ToList();
            if (inputSettings.RequiredDateTo != DateTime.MinValue)
                mors = mors.Where(x => x.U_RequiredDate.Date <= inputSettings.RequiredDateTo.Date).ToList();
            if (inputSettings.PlannedStartFrom != DateTime.MinValue)
                mors = mors.Where(x => x.U_PlannedStartDate.Date >= inputSettings.PlannedStartFrom.Date).ToList();
            if (inputSettings.PlannedStartTo != DateTime.MinValue)
                mors = mors.Where(x => x.U_PlannedStartDate.Date <= inputSettings.PlannedStartTo.Date).ToList();
            if (inputSettings.PlannedEndFrom != DateTime.MinValue)
                mors = mors.Where(x => x.U_PlannedEndDate.Date >= inputSettings.PlannedEndFrom.Date).ToList();
            if (inputSettings.PlannedEndTo != DateTime.MinValue)
                mors = mors.Where(x => x.U_PlannedEndDate.Date <= inputSettings.PlannedEndTo.Date).ToList();
            // When no status box is ticked, every status passes. When any box is ticked, only the
            // ticked statuses are kept.
            if (inputSettings.Scheduled || inputSettings.Released || inputSettings.Started)
            {
                var statuses = new List<CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus>();
                if (inputSettings.Scheduled)
                    statuses.Add(CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.Scheduled);
                if (inputSettings.Released)
                    statuses.Add(CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.Released);
                if (inputSettings.Started)
                    statuses.Add(CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.Started);

                mors = mors.Where(x => statuses.Contains(x.U_Status)).ToList();
            }
            return mors;
        }

        /// <summary>
        /// Takes the calendar day from date and the hour and minute from time, and drops seconds.
        /// For example, a date of the 5th with any time, and 14:37:52, gives the 5th at 14:37:00.
        /// </summary>
        public static DateTime GetDateTime(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }

        internal void CreateTimeIntervalColumns(Form form, RscLoadPeriod period, List<string> timeIntervals)
        {
            SAPbouiCOM.DataTable dtRscLoad = form.DataSources.DataTables.Item("RscLoad");
            SAPbouiCOM.Grid grdLoadTable = (SAPbouiCOM.Grid)form.Items.Item("loadGrid").Specific;
            // The grid is detached from the table before columns are removed and added, and
            // attached again once the new layout is complete.
            dtRscLoad.Rows.Clear();
            grdLoadTable.DataTable = null;

            var standardCols = new Dictionary<string, string>();
            standardCols.Add("Key", "Key");
            standardCols.Add("RscCode", "Resource Code");
            standardCols.Add("RscName", "Resource Name");
            standardCols.Add("RscGrp", "Resource Group");
            standardCols.Add("RscGrpNam", "Resource Group Name");
            standardCols.Add("RscType", "Resource Type");

            // Names are copied first because removing columns while indexing Columns directly
            // would shift the positions still to be read.
            var columnNames = new List<string>();
            for (int i = 0; i < dtRscLoad.Columns.Count; i++)
                columnNames.Add(dtRscLoad.Columns.Item(i).Name);

            foreach (var col in columnNames)
                if (!standardCols.Keys.Contains(col))
                    dtRscLoad.Columns.Remove(col);

            foreach (var ti in timeIntervals)
                dtRscLoad.Columns.Add(ti, SAPbouiCOM.BoFieldsType.ft_AlphaNumeric, 20);
            grdLoadTable.DataTable = dtRscLoad;

            // Keeps the first two columns, Key and Resource Code, in place while the interval
            // columns scroll.
            grdLoadTable.CommonSetting.FixedColumnsCount = 2;
        }

        internal static List<string> GenerateAllTimeIntervals(RscLoadPeriod period, DateTime minValue, DateTime maxValue)
        {
            List<string> timeIntervals = new System.Collections.Generic.List<string>();
            int intervalsCount = 0;
            TimeSpan diff;
            decimal diffDays;
            switch (period)
            {
                case RscLoadPeriod.Days:
                    // Counts calendar days inclusively. From 10:00 on the 3rd to 08:00 on the 5th,
                    // the dates differ by 2, so the list gets 3 labels: the 3rd, 4th and 5th.
                    diff = (maxValue.Date - minValue.Date);
                    diffDays = Math.Ceiling((decimal)diff.Days + 1);
                    Int32.TryParse(diffDays.ToString(), out intervalsCount);
                    // When the count is zero, it is recomputed from the full timestamp difference.
                    // A count at or below zero leaves the list empty.
                    if (intervalsCount == 0)
                    {
                        diff = (maxValue - minValue);
                        intervalsCount = (diff.Days + 1);
                    }

                    for (int i = 0; i < intervalsCount; i++)
                    {
                        timeIntervals.Add(minValue.AddDays(i).ToString("dd-MM-yyyy"));
                    }

                    break;
                case RscLoadPeriod.Weeks:
                default:
                    diff = (maxValue - minValue);
                    // Integer division counts whole weeks. A 14-day span gives 14/7+1 = 3 labels
                    // at minValue, +7 and +14 days, so the weeks start from minValue's weekday,
                    // not from a fixed calendar week start.
                    diffDays = Math.Ceiling((decimal)(diff.Days / 7 + 1));
                    Int32.TryParse(diffDays.ToString(), out intervalsCount);
                    if (intervalsCount == 0)
                    {
                        diff = (maxValue - minValue);
                        intervalsCount = (diff.Days / 7 + 1);
                    }

                    for (int i = 0; i < intervalsCount; i++)
                        timeIntervals.Add(minValue.AddDays(i * 7).ToString("dd-MM-yyyy"));

                    break;
                case RscLoadPeriod.Months:

                    // Counts months inclusively across years. From November of one year to
                    // February of the next: 2 + 0*12 + (13-11) = 4, giving Nov, Dec, Jan and Feb.
                    if (maxValue.Year > minValue.Year)
                        intervalsCount = ((maxValue.Month) + ((maxValue.Year - minValue.Year - 1) * 12) + (13 - minValue.Month));
                    else
                        intervalsCount = (maxValue.Month - minValue.Month + 1);

                    for (int i = 0; i < intervalsCount; i++)
                        timeIntervals.Add("01-" + minValue.AddMonths(i).ToString("MM-yyyy"));

                    break;
            }
            return timeIntervals;
        }
    }
}
