// Stand-in for LiveCharts (not served by NuGet): the chart 002's shortage report places, as a
// plain WPF control with nothing drawn.
using System.Windows.Controls;

namespace LiveCharts.Wpf
{
    public partial class CartesianChart : Control
    {
    }
}

// 002 imports this namespace and uses nothing in it: an internal marker keeps the `using` compiling.
namespace LiveCharts { internal static class NamespaceMarker { } }
