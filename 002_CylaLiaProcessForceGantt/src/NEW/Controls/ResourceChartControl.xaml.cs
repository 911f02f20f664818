/*
 * Code-behind for a WPF user control that exposes two bindable dependency properties, a GantModel
 * and a ResourceChartModel. Both stay null until a binding or caller sets them, and the
 * constructor only loads the XAML layout.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.View;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    public partial class ResourceChartControl : UserControl
    {
        public GantModel BaseModel
        {
            // The wrapper reads and writes through the dependency property, so bindings and styles
            // that set BaseModelProperty directly bypass this setter.
            get { return (GantModel)GetValue(BaseModelProperty); }
            set { SetValue(BaseModelProperty, value); }
        }

        /// <summary>
        /// Registered with a null default, so code reading either model must handle the unset case.
        /// </summary>
        public static readonly DependencyProperty BaseModelProperty =
            DependencyProperty.Register(nameof(BaseModel), typeof(GantModel), typeof(ResourceChartControl), new PropertyMetadata(null));
        
        public ResourceChartModel ChartModel
        {
            get { return (ResourceChartModel)GetValue(ChartModelProperty); }
            set { SetValue(ChartModelProperty, value); }
        }

        public static readonly DependencyProperty ChartModelProperty =
            DependencyProperty.Register(nameof(ChartModel), typeof(ResourceChartModel), typeof(ResourceChartControl), new PropertyMetadata(null));

        public ResourceChartControl()
        {
            InitializeComponent();
        }


    }
}
