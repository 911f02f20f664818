/*
 * Fills the resource-load grid on a form by building two XML documents in one pass: one holds the
 * data-table rows and the other holds per-row and per-cell background colors. Each resource gets
 * one cell per time column, showing its booked time, its available time where that exists, and a
 * color for how loaded it is. In group mode the resources are sorted by group, a grey header row
 * is inserted before each group, and the values for each column are summed into a total row that
 * closes each group. The data XML is loaded into the "RscLoad" table first, and the style XML is
 * then applied to the grid's common settings.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DatabaseTables;
using CylaLia.ProcessForce.API.Enumerators.Scheduling;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Queries.Scheduling;
using CylaLia.ProcessForce.API.Requests;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Scheduling.Support;
using CylaLia.ProcessForce.Master;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Tools.Schedule.Models;
using PostSharp.Patterns.Diagnostics;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        /// <summary>
        /// Rebuilds the grid from scratch on each call. The list passed in can be sorted or changed
        /// in place before it is replaced, and timeColumns must hold "dd-MM-yyyy" period starts in
        /// the same order as the grid columns.
        /// </summary>
        internal void LoadResourcesLoadsIntoGrid(SAPbouiCOM.Form form, RscLoadAggregation aggregation, RscLoadPeriod period, List<string> timeColumns, List<ResourceLoad> filteredResources, Dictionary<string, Dictionary<DateTime, Avalibility>> availability)
        {
            var infiniteRscs = SchedulingQueries.GetAllInfiniteResources(string.Empty, filteredResources.Select(x => x.ResourceCode).ToList());

            // Infinite resources use a fixed green instead of the load gradient. Colors are packed
            // with red in the low byte, so (0,255,0) becomes 255 << 8 = 65280.
            var last2Color = Color.FromArgb(0, 255, 0);
            var oneColorIntValue = last2Color.R | (last2Color.G << 8) | (last2Color.B << 16);

            var dataTable = form.DataSources.DataTables.Item("RscLoad");
            var grid = form.Items.Item("loadGrid").Specific as SAPbouiCOM.Grid;
            // Collects row and cell colors while the data rows are built. It is applied to
            // grid.CommonSetting only after the data is loaded.
            var parameters = new XElement("CommonSetting");
            var rows = new XElement("Rows");
            parameters.Add(rows);

            dataTable.Rows.Clear();

            var dataTableElem = new XElement("DataTable", new XAttribute("Uid", "RscLoad"));

            var xColumns = new XElement("Columns");
            dataTableElem.Add(xColumns);
            // There are six fixed columns: Key plus five resource columns. Time columns follow
            // them, which is why colored cells further down use colNum 7 + column index.
            xColumns.Add(new XElement("Column", new XAttribute("Uid", "Key"), new XAttribute("Type", 1), new XAttribute("MaxLength", "210")));
            xColumns.Add(new XElement("Column", new XAttribute("Uid", "RscCode"), new XAttribute("Type", 1), new XAttribute("MaxLength", "50")));
            xColumns.Add(new XElement("Column", new XAttribute("Uid", "RscName"), new XAttribute("Type", 1), new XAttribute("MaxLength", "150")));
            xColumns.Add(new XElement("Column", new XAttribute("Uid", "RscGrp"), new XAttribute("Type", 1), new XAttribute("MaxLength", "50")));
            xColumns.Add(new XElement("Column", new XAttribute("Uid", "RscGrpName"), new XAttribute("Type", 1), new XAttribute("MaxLength", "150")));
            xColumns.Add(new XElement("Column", new XAttribute("Uid", "RscType"), new XAttribute("Type", 1), new XAttribute("MaxLength", "50")));
            foreach (var col in timeColumns)
            {
                xColumns.Add(new XElement("Column", new XAttribute("Uid", col), new XAttribute("Type", 1), new XAttribute("MaxLength", "20")));
            }

            var xRows = new XElement("Rows");
            dataTableElem.Add(xRows);
            int index = 1;

            // This branch reads inputSettings.LoadAggregation, while the rest of the method reads
            // the aggregation parameter.
            if (inputSettings.LoadAggregation == RscLoadAggregation.Resource)
            {
                filteredResources.RemoveAll(x => x.IsGroupLabel);
                filteredResources = filteredResources.OrderBy(x => x.ResourceCode).ToList();
            }
            else
            {
                // Resources without a group are shown under a translated "without group" label. A
                // change in that label, compared with the previous one, marks where a new group
                // starts.
                filteredResources = filteredResources.OrderBy(x => x.ResourceGroup).ToList();

                bool first = true;
                string prev = "";

                List<Tuple<string, string, int>> spos = new List<Tuple<string, string, int>>();
                foreach (var item in filteredResources)
                {
                    var resGrpName = item.ResourceGroup;
                    var resGrpNameName = item.ResourceGroupName;
                    if (String.IsNullOrEmpty(item.ResourceGroup))
                    {
                        resGrpName = Translation.GetTranslatedMessage("DORBEFEN_WithoutGroup");
                        resGrpNameName = String.Empty;
                    }

                    if (first || resGrpName != prev)
                    {
                        prev = resGrpName;
                        // Stores the label, the group name and the position of the group's first
                        // resource in the sorted list.
                        spos.Add(new Tuple<string, string, int>(prev, resGrpNameName, filteredResources.IndexOf(item)));
                    }
                    if (first) first = false;
                }
                for (int i = 0; i < spos.Count; i++)
                {
                    // Each earlier insert moves later items down by one, so i is added to the
                    // position. With groups starting at 0 and 3, headers go in at 0 and then at 4.
                    filteredResources.Insert(spos[i].Item3 + i, new ResourceLoad("", "", spos[i].Item1, spos[i].Item2, API.Enumerators.ResourceType.Machine, true));
                }
            }

            Dictionary<string, ResourceGroupTotalElem> totalValues = null;
            // Keeps one accumulator per time column, and a new set is started for each group.
            if (aggregation == RscLoadAggregation.ByGroup)
                totalValues = GetInitializedTotalElements(timeColumns);

            foreach (var rsc in filteredResources)
            {
                // A header row after the first row closes the previous group, so its total row is
                // written first. The total row takes its own row number.
                if (aggregation == RscLoadAggregation.ByGroup && rsc.IsGroupLabel && index > 1)
                {
                    AddTotalRow(xRows, rows, index, totalValues);
                    totalValues = GetInitializedTotalElements(timeColumns);
                    index++;
                }

                XElement xRow;
                if (!rsc.IsGroupLabel)
                    xRow = new XElement("Row", new XAttribute("rowNum", index));
                else
                {
                    // Header rows get a light grey background, packed the same way as the green
                    // above.
                    var last = Color.FromArgb(231, 231, 231);
                    var oneInt = last.R | (last.G << 8) | (last.B << 16);
                    xRow = new XElement("Row", new XAttribute("rowNum", index), new XAttribute("backColor", oneInt));
                }
                var cells = new XElement("Cells");
                xRow.Add(cells);

                var dataRow = new XElement("Row");

                // In group mode only header rows get a Key value, such as "G1 - Name", or just
                // "G1" when the name is empty. In resource mode each row's Key is "code - name".
                if (aggregation == RscLoadAggregation.ByGroup && rsc.IsGroupLabel)
                    dataRow.Add(new XElement("Cell", new XElement("ColumnUid", "Key"), new XElement("Value", string.Format("{0}{1}", rsc.ResourceGroup, !string.IsNullOrEmpty(rsc.ResourceGroupName) ? string.Format(" - {0}", rsc.ResourceGroupName) : string.Empty))));
                else if (aggregation == RscLoadAggregation.Resource)
                    dataRow.Add(new XElement("Cell", new XElement("ColumnUid", "Key"), new XElement("Value", string.Format("{0}{1}", rsc.ResourceCode, !string.IsNullOrEmpty(rsc.ResourceName) ? string.Format(" - {0}", rsc.ResourceName) : string.Empty))));
                // Header rows carry no resource or period cells.
                if (!rsc.IsGroupLabel)
                {
                    dataRow.Add(new XElement("Cell", new XElement("ColumnUid", "RscCode"), new XElement("Value", rsc.ResourceCode)));
                    dataRow.Add(new XElement("Cell", new XElement("ColumnUid", "RscName"), new XElement("Value", rsc.ResourceName)));
                    dataRow.Add(new XElement("Cell", new XElement("ColumnUid", "RscGrp"), new XElement("Value", rsc.ResourceGroup)));
                    dataRow.Add(new XElement("Cell", new XElement("ColumnUid", "RscGrpName"), new XElement("Value", rsc.ResourceGroupName)));
                    dataRow.Add(new XElement("Cell", new XElement("ColumnUid", "RscType"), new XElement("Value", rsc.ResourceType)));
                    foreach (var col in timeColumns)
                    {
                        DateTime periodStart;
                        // The return value is ignored. A column header that fails to parse leaves
                        // periodStart at DateTime.MinValue.
                        DateTime.TryParseExact(col, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out periodStart);
                        DateTime periodEnd;
                        // Unknown period kinds fall back to one week.
                        switch (period)
                        {
                            case RscLoadPeriod.Months:
                                periodEnd = periodStart.AddMonths(1);
                                break;
                            case RscLoadPeriod.Weeks:
                                periodEnd = periodStart.AddDays(7);
                                break;
                            case RscLoadPeriod.Days:
                                periodEnd = periodStart.AddDays(1);
                                break;
                            default:
                                periodEnd = periodStart.AddDays(7);
                                break;
                        }

                        TimeSpan sumRun = TimeSpan.Zero;
                        // Union drops duplicate entries between run and setup times. The filter
                        // keeps intervals that overlap the period, including ones that only touch
                        // a border.
                        var collection = rsc.ReservedRunTimes.Union(rsc.ReservedSetupTimes).Where(x => !(x.FromDate > periodEnd || x.ToDate < periodStart)).ToList();

                        if (rsc.ResourceType == API.Enumerators.ResourceType.Labor)
                        {
                            foreach (var tmSpan in collection)
                            {
                                sumRun += CalculateSumOfThisIntervalBetweenPeriodBorders(rsc, periodStart, periodEnd, tmSpan);
                            }
                        }
                        else
                        {
                            foreach (var tmSpan in collection)
                            {
                                sumRun += CalculateSumOfThisIntervalBetweenPeriodBorders(rsc, periodStart, periodEnd, tmSpan);
                            }
                        }

                        // Scheduled minutes stored in the database for this period start are added
                        // on top of the reserved times.
                        if (inputSettings.IncludeScheduled)
                        {
                            if (rsc.ValuesFromDb.ContainsKey(periodStart))
                            {
                                var avl = rsc.ValuesFromDb[periodStart];
                                sumRun += TimeSpan.FromMinutes(avl.GetMinutes(inputSettings.ConsiderNrOfResource));
                            }
                        }

                        // A cell gets a value only when availability is known for this resource
                        // and period. Otherwise only holidays get text, and the cell stays empty.
                        if (availability.Any(x => x.Key == rsc.ResourceCode && x.Value.ContainsKey(periodStart)))
                        {
                            // Minutes are not zero-padded, so 125 minutes shows as "2:5".
                            // Available minutes use floor for hours and ceiling for the remainder,
                            // so 90.5 shows as "1:31".
                            if (infiniteRscs.Contains(rsc.ResourceCode))
                                dataRow.Add(new XElement("Cell", new XElement("ColumnUid", col), new XElement("Value", string.Format("{0}:{1}", (int)Math.Floor(sumRun.TotalHours), sumRun.Minutes))));
                            else
                                dataRow.Add(new XElement("Cell", new XElement("ColumnUid", col), new XElement("Value", string.Format("{0}:{1} / {2}:{3}", (int)Math.Floor(sumRun.TotalHours), sumRun.Minutes, (int)Math.Floor(availability[rsc.ResourceCode][periodStart].GetMinutes(inputSettings.ConsiderNrOfResource) / 60), (int)Math.Ceiling(availability[rsc.ResourceCode][periodStart].GetMinutes(inputSettings.ConsiderNrOfResource) % 60)))));
                            var color = Color.FromArgb(0, 0, 0);
                            // A zero availability gives NaN for 0/0, which is clamped to 0. A
                            // positive load over zero availability gives infinity, which is
                            // clamped to 1. The ratio always ends up between 0 and 1.
                            var ratio = sumRun.TotalMinutes / availability[rsc.ResourceCode][periodStart].GetMinutes(inputSettings.ConsiderNrOfResource);
                            if (double.IsNaN(ratio) || ratio < 0)
                                ratio = 0;
                            else if (ratio > 1)
                                ratio = 1;

                            // The gradient runs green (0) to white (0.5) to red (1). For example,
                            // a ratio of 0.75 gives 255 - 0.5*255 = 127, so the color is
                            // (255,127,127). A ratio of 0.25 gives 127, so it is (127,255,127).
                            if (ratio > 0.5)
                                color = Color.FromArgb(255, (int)(255 - 2 * ((double)ratio - 0.5) * 255), (int)(255 - 2 * ((double)ratio - 0.5) * 255));
                            else
                                color = Color.FromArgb((int)(ratio * 510), 255, (int)(ratio * 510));

                            var oneInt = color.R | (color.G << 8) | (color.B << 16);

                            // Infinite resources always get the fixed green, whatever their ratio.
                            if (infiniteRscs.Contains(rsc.ResourceCode))
                                cells.Add(new XElement("Cell", new XAttribute("colNum", 7 + timeColumns.IndexOf(col)), new XAttribute("backColor", oneColorIntValue)));
                            else
                                cells.Add(new XElement("Cell", new XAttribute("colNum", 7 + timeColumns.IndexOf(col)), new XAttribute("backColor", oneInt)));

                            // Only periods with known availability add to the group totals. The
                            // count, the summed times and the summed ratio are passed to
                            // AddTotalRow.
                            if ((aggregation == RscLoadAggregation.ByGroup))
                            {
                                ResourceGroupTotalElem resTotalElem = null;
                                if (totalValues.TryGetValue(col, out resTotalElem))
                                {
                                    resTotalElem.ElemCount++;
                                    resTotalElem.sumTimeSpan += sumRun;
                                    resTotalElem.availabilityTimeSpan += TimeSpan.FromMinutes(availability[rsc.ResourceCode][periodStart].GetMinutes(inputSettings.ConsiderNrOfResource));
                                    resTotalElem.Ratio += ratio;
                                }
                            }
                        }
                        else
                        {
                            if (rsc.Calendar.Holidays.Contains(periodStart))
                                dataRow.Add(new XElement("Cell", new XElement("ColumnUid", col), new XElement("Value", Translation.GetTranslatedMessage("DORBEFEN_Holiday"))));
                        }
                    }
                }
                xRows.Add(dataRow);
                rows.Add(xRow);
                // One shared counter numbers both data rows and style rows, so the colors line up
                // with the loaded rows.
                index++;
                // The last entry in the list closes the final group, since no further header row
                // will trigger a total.
                if (aggregation == RscLoadAggregation.ByGroup && !rsc.IsGroupLabel && rsc == filteredResources.Last())
                {
                    AddTotalRow(xRows, rows, index, totalValues);
                    totalValues = GetInitializedTotalElements(timeColumns);
                }
            }

            var doc = new XDocument(new object[] { dataTableElem });
            // The XML is loaded as a UTF-16 string.
            doc.Declaration = new XDeclaration("1.0", "UTF-16", null);
            dataTable.LoadFromXML(doc.ToString());
            grid.CommonSetting.UpdateFromXML(parameters.ToString());
        }

        /// <summary>
        /// Gives each time column a zeroed accumulator. Duplicate column names would make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, ResourceGroupTotalElem> GetInitializedTotalElements(List<string> timesColumns)
        {
            Dictionary<string, ResourceGroupTotalElem> ret = new Dictionary<string, ResourceGroupTotalElem>();
            foreach (var col in timesColumns)
            {
                ret.Add(col, new ResourceGroupTotalElem() { availabilityTimeSpan = TimeSpan.Zero, sumTimeSpan = TimeSpan.Zero, Ratio = 0 });
            }
            return ret;
        }
    }
}
