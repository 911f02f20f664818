/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for SplitControl.xaml
    /// </summary>
    public partial class SplitControl : UserControl
    {
        public SplitControl()
        {
            InitializeComponent();
        }
    }
}
