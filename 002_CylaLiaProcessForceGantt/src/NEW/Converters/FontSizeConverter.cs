/*
 * Picks the largest whole font size, counting down from 50, at which an element's text fits inside
 * its MaxWidth and MaxHeight. values[0] is the element. Its text and font come from LinkedButton
 * properties when it is a LinkedButton and from TextBlock properties otherwise, and the text is
 * measured with FormattedText at each size. Empty text gives 30, and unset values or any exception
 * give 12.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;


namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class FontSizeConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (ConverterHelper.AreValuesSet(value))
                {
                    var frameworkElement = (System.Windows.FrameworkElement)value[0];
                    var height = frameworkElement.MaxHeight;
                    var width = frameworkElement.MaxWidth;
                    var fontsize = 50.0;
                    DependencyProperty container = (frameworkElement is Controls.LinkedButton) ? Controls.LinkedButton.TextProperty : TextBlock.TextProperty;
                    var text = (string)frameworkElement.GetValue(container);

                    if (string.IsNullOrEmpty(text))
                        return 30;

                    while (true)
                    {
                        var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, System.Windows.FlowDirection.LeftToRight, new Typeface((FontFamily)frameworkElement.GetValue(TextBlock.FontFamilyProperty), (FontStyle)frameworkElement.GetValue((frameworkElement is Controls.LinkedButton) ? Button.FontStyleProperty : TextBlock.FontStyleProperty), (FontWeight)frameworkElement.GetValue((frameworkElement is Controls.LinkedButton) ? Button.FontWeightProperty : TextBlock.FontWeightProperty), (FontStretch)frameworkElement.GetValue((frameworkElement is Controls.LinkedButton) ? Button.FontStretchProperty : TextBlock.FontStretchProperty)), fontsize, Brushes.Black);

                        // Both measurements must be strictly below the limits. An element whose
                        // MaxWidth and MaxHeight keep their default of infinity gets 50 at once,
                        // while text 130 wide at size 50 against a MaxWidth of 100 keeps shrinking
                        // one point per pass.
                        if (formattedText.Width < width && formattedText.Height < height)
                            return fontsize;
                        else
                            fontsize--;
                    }
                }
                else
                    return 12;
            }
            catch (Exception)
            {
                return 12;
            }
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
