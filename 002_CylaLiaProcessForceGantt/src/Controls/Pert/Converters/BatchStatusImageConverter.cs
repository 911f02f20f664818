/*
 * Maps a status string to an image from the Pert/Images folder of this assembly for WPF bindings.
 * Conversion runs one way only, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Converters
{
    [ValueConversion(typeof(string), typeof(BitmapImage))]
    public class BatchStatusImageConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws InvalidCastException when the bound value is not a string. A
            // null value casts without error and falls to the default case.
            var statusString = (string) value;
            // A relative component URI into this assembly's resources, where {0} takes the file
            // name: for example, "Released" gives .../Pert/Images/pert_released.png.
            var imagePathTemplate = "/CylaLia.ProcessForce.Gantt;component/Controls/Pert/Images/{0}";
            switch (statusString)
            {
                case "Released":
                    return new BitmapImage(new Uri(string.Format(imagePathTemplate, "pert_released.png"), UriKind.Relative));
                case "NotAccessible":
                    return new BitmapImage(new Uri(string.Format(imagePathTemplate, "pert_notaccessible.png"), UriKind.Relative));
                case "Locked":
                    return new BitmapImage(new Uri(string.Format(imagePathTemplate, "pert_locked.png"), UriKind.Relative));
                default:
                    // An unknown or null status returns an empty BitmapImage with no source
                    // instead of null.
                    return new BitmapImage();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
