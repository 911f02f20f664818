/*
 * Builds a time scale whose separator provider places one mark at each midnight across the visible
 * range and labels it with a weekday name, taken from the Gantt model's translations or otherwise
 * from the current culture.
 */
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Helpers
{
    public class DateScaleVisualizer
    {
        public static DlhSoft.Windows.Controls.TimeScale PFWeekDayScaleProvider
        {
            get
            {
                return new DlhSoft.Windows.Controls.TimeScale(new DlhSoft.Windows.Controls.TimeScaleSeparatorProvider(PFPRovider));
            }
        }

        private static SortedList<DateTime, string> PFPRovider(DateTime start, DateTime finish)
        {
            var result = new System.Collections.Generic.SortedList<System.DateTime, string>();
            if (start == finish)
                return result;

            if (start == DateTime.MinValue || start == DateTime.MaxValue || finish == DateTime.MinValue || finish == DateTime.MaxValue)
                return result;

            // Adding a day to finish makes the range inclusive: start Monday 10:00 to finish
            // Wednesday 08:00 spans Monday to Thursday midnight, three days, giving marks for
            // Monday, Tuesday and Wednesday.
            TimeSpan timespan = (finish.Date.AddDays(1)) - (start.Date);
            for (int i = 0; i < Math.Floor(timespan.TotalDays); i++)
            {
                var dateToStore = start.Date.AddDays(i);
                // Each mark is labelled with the name of the day before it, so the Monday mark
                // reads Sunday.
                result.Add(dateToStore, GetString(dateToStore.AddDays(-1)));
            }

            return result;
        }

        private static string GetString(DateTime date)
        {
            if (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.GantModel.DayOfWeekTranslations != null && CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.GantModel.DayOfWeekTranslations.ContainsKey(date.DayOfWeek))
            {
                return CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.GantModel.DayOfWeekTranslations[date.DayOfWeek];
            }

            return date.ToString("dddd");
        }
    }
}
