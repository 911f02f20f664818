/*
 * Code-behind for a WPF user control with no behaviour of its own beyond loading its XAML-defined
 * layout in the constructor.
 */
using DlhSoft.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for ToolTipControl.xaml
    /// </summary>
    public partial class ToolTipControl : UserControl
    {
        public ToolTipControl()
        {
            InitializeComponent();
        }
    }
}
