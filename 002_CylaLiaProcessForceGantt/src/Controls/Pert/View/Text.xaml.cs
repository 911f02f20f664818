/*
 * Code-behind for a user control that only loads its XAML and adds no logic or state.
 */
namespace CylaLia.ProcessForce.Gantt.Controls.Pert.View
{
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Logic;
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
    using System.Windows;
    using System.Windows.Controls;

    public partial class text : UserControl
    {
        public text()
        { 
           this.InitializeComponent();
        }
    }
}
