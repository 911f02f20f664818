/*
 * Turns a display pattern into text for a task. A pattern without a leading '#' is returned
 * unchanged. A '#' pattern selects a date or duration from the task or its parent operation and
 * formats it with one of the parseValue overloads. Unset inputs give "", an unknown '#' pattern
 * gives an empty string, and any failure returns the pattern itself.
 */
using System;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class TaskDynamicValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!ConverterHelper.AreValuesSet(values))
                return "";
            var pattern = values[0] as string;
            // A null or empty pattern is returned as it is, so null stays null.
            if (string.IsNullOrEmpty(pattern))
                return pattern;
            try
            {
                if (pattern.StartsWith("#"))
                {
                    // A second value that is not an IPFTaskItem becomes null, and the first
                    // property read throws, so the raw pattern is shown.
                    var task = values[1] as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.IPFTaskItem;

                    switch (pattern)
                    {
                        case "#OprStart":
                            return parseValue(task.Parent.Start);

                        case "#OprEnd":
                            return parseValue(task.Parent.Finish);

                        case "#OprDur":
                            // Durations are the difference of the two DateTimes and use the
                            // TimeSpan overload below.
                            return parseValue(task.Parent.Finish - task.Parent.Start);

                        case "#RscStartSet":
                            return parseValue(task.Start);

                        case "#RscStartSto":
                            return parseValue(task.Finish);

                        case "#RscStartRun":
                            return parseValue(task.RunStartTime);

                        case "#RscStartQue":
                            return parseValue(task.QueueStartTime);

                        // Several keys read the same property: "#RscEndSet" and "#RscStartRun"
                        // read RunStartTime, "#RscStartSto" and "#RscEndRun" read Finish, and
                        // "#RscStartSet" and "#RscEndQue" read Start.
                        case "#RscEndSet":
                            return parseValue(task.RunStartTime);

                        case "#RscEndSto":
                            return parseValue(task.StockEndTime);

                        case "#RscEndRun":
                            return parseValue(task.Finish);

                        case "#RscEndQue":
                            return parseValue(task.Start);

                        case "#RscRunDuration":
                            return parseValue(task.Finish - task.RunStartTime);

                        case "#RscSetDuration":
                            return parseValue(task.RunStartTime - task.Start);

                        default:
                            return string.Empty;
                    }
                }
                else return pattern;

            }
            catch (Exception)
            {
                return pattern;
            }
        }

        string parseValue(DateTime date)
        {
            // DateTime.ToString() uses the current thread culture's general format, not the
            // culture passed to Convert.
            return date.ToString();
        }

        string parseValue(TimeSpan ts)
        {
            // Whole hours come from TotalHours, so days fold into hours; for example, 1 day 2 h 45
            // min gives TotalHours 26.75 and the text "26h 45m".
            return string.Format("{0}h {1}m", Math.Floor(ts.TotalHours), ts.Minutes);
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
         object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
