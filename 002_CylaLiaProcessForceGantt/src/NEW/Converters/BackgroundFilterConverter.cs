/*
 * Maps a bool to a background brush. true looks up the application resource
 * FilterAppliedBackgroundBrush and false looks up FilterBackgroundBrush. When the key is not
 * found, an ImageBrush over a relative image inside the application is built instead.
 */
using System;
using System.Windows.Data;
namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    public class BackgroundFilterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Object brush;
            if ((bool)value)
            {
                // TryFindResource returns null rather than throwing when the key is missing, which
                // triggers the image fallback. A new ImageBrush is built on each such call.
                brush = System.Windows.Application.Current.TryFindResource("FilterAppliedBackgroundBrush");
                if (brush == null)
                    return new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("/NEW/Resources/Images/filterapplied.png", UriKind.Relative)));
                else
                    return brush;
            }
            else
            {
                brush = System.Windows.Application.Current.TryFindResource("FilterBackgroundBrush");
                if (brush == null)
                    return new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("/NEW/Resources/Images/filter.png", UriKind.Relative)));
                else
                    return brush;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
