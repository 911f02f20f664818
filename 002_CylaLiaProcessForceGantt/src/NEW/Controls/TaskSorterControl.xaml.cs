/*
 * Code-behind for a WPF user control with no logic beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for TaskSorterControl.xaml
    /// </summary>
    public partial class TaskSorterControl : UserControl
    {
        public TaskSorterControl()
        {
            InitializeComponent();
        }
    }
}
