/*
 * Computes how much of a task bar's width belongs to setup. It multiplies the bar width by the
 * setup effort's share of setup plus run effort. Unset inputs give 0.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class ResourceTaskSetupPercentageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try {
                if(ConverterHelper.AreValuesSet(values)) {
                    var actualTask = values[0] as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.IPFTaskItem;
                    var barWidth = System.Convert.ToDouble(values[1]);
                    var setupTime = actualTask.SetupEffort.TotalSeconds;
                    var runTime = actualTask.RunEffort.TotalSeconds;
                    // For example, 30 minutes of setup, 90 of run and a 200-wide bar give
                    // 30*200/120 = 50. When both efforts are zero, the division gives NaN.
                    return setupTime * barWidth / (setupTime + runTime);
                }
                return 0.0;
            }catch(Exception e) {

                // A failure is written to the event log and shown in a message box, and the setup
                // width then falls back to 0.
                ui.Helpers.ExceptionHanlder.AddErrorToEventLog("ResourceTaskSetupPercentageConverter", e);
                MessageBox.Show("ResourceTaskSetupPercentageConverter", "", MessageBoxButton.OK, MessageBoxImage.Error);
            return 0.0;
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes,
          object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
