/*
 * Code-behind for a WPF user control whose only code is a constructor that loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for tstcontrol1.xaml
    /// </summary>
    public partial class tstcontrol1 : UserControl
    {
        public tstcontrol1()
        {
            InitializeComponent();
        }
    }
}
