/*
 * Code-behind for a WPF user control that only loads its XAML-defined content and adds no logic of
 * its own.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for SortEntryControl.xaml
    /// </summary>
    public partial class SortEntryControl : UserControl
    {
        public SortEntryControl()
        {
            InitializeComponent();
        }
    }
}
