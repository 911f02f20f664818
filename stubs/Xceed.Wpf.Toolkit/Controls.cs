// Stand-in for the Xceed WPF toolkit (not served by NuGet): the two controls 002's XAML places,
// as plain WPF controls. WatermarkTextBox is a TextBox; DateTimePicker a DatePicker holding a
// DateTime? Value.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public partial class WatermarkTextBox : TextBox
    {
    }

    public partial class DateTimePicker : DatePicker
    {
        public DateTime? Value
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }
    }
}

// 002 imports these namespaces and uses nothing in them: an internal marker keeps each `using` compiling.
namespace Xceed.Wpf.Toolkit.PropertyGrid { internal static class NamespaceMarker { } }
namespace Xceed.Wpf.Toolkit.Core.Converters { internal static class NamespaceMarker { } }
