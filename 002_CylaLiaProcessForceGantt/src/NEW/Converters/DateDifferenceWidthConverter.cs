/*
 * Computes a width for the distance between two dates through TaskHelper.GetDateDifferenceWidth.
 * values[0] is a DateTime. values[1] is either a second DateTime followed by the
 * TimeIntervalBandCollection, or a TimeSpan followed by a Schedule and the bands. In the TimeSpan
 * case, the second date is found by moving that much working time along the schedule. The
 * parameter is either "allownegative" or a bool string for obeying work days. Unset values or null
 * bands give PositiveInfinity.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using System;
using System.Windows;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class DateDifferenceWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (!ConverterHelper.AreValuesSet(values))
                    return double.PositiveInfinity;
                if (values[0] == null || values[1] == null) // for drawing
                    return (double.MinValue);
                DateTime start;
                TimeIntervalBandCollection bands;
                var datetime = (DateTime)values[0];

                if (values[1] is TimeSpan)
                {
                    var timeSpan = (TimeSpan)values[1];
                    var schedule = (Schedule)values[2];

                    // A non-negative span takes the finish of that much working time after the
                    // date, and a negative span takes the start of that much before it. For
                    // example, +2h from 16:00 on a schedule that ends at 17:00 and resumes at
                    // 08:00 gives 09:00 the next day.
                    start = (timeSpan >= TimeSpan.Zero ? new TimeIntervalCollection(schedule.GetNextWorkTimeIntervals(datetime, timeSpan)).Finish : new TimeIntervalCollection(schedule.GetPreviousWorkTimeIntervals(datetime, -timeSpan)).Start);

                    bands = (TimeIntervalBandCollection)values[3];
                }
                else
                {
                    start = (DateTime)values[1];
                    bands = (TimeIntervalBandCollection)values[2];
                }
                if (bands == null)
                    return double.PositiveInfinity;

                bool obeyWorkDays = false;
                var allowNegative = false;
                if (parameter != null)
                {
                    if (((string)parameter).ToLower().Equals("allownegative"))
                    {
                        allowNegative = true;
                    }
                    else
                    {
                        // Any parameter other than "allownegative" must read true or false.
                        // Anything else makes Boolean.Parse throw, and the catch logs it and
                        // returns double.MinValue.
                        obeyWorkDays = Boolean.Parse((string)parameter);
                        allowNegative = false;
                    }
                }
                var result = TaskHelper.GetDateDifferenceWidth(bands, datetime, start, obeyWorkDays);
                // Negative widths are clamped, so a result of -12.5 becomes 0 unless
                // "allownegative" was given.
                return allowNegative ? result : (result >= 0 ? result : 0);

            }
            catch (Exception e)
            {

                ui.Helpers.ExceptionHanlder.AddErrorToEventLog("DateDifferenceWidthConverter", e);
                System.Windows.MessageBox.Show("DateDifferenceWidthConverter", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return (double.MinValue);
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
