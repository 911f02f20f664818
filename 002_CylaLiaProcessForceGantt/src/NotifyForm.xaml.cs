/*
 * Code-behind for a WPF window that only builds its XAML-defined content in the constructor; its
 * Loaded handler has an empty body.
 */
using CylaLia.ProcessForce.Gantt.NEW;
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt
{
    /// <summary>
    /// Interaction logic for NotifyForm.xaml
    /// </summary>
    public partial class NotifyForm : Window
    {
        public NotifyForm()
        {
            InitializeComponent();

        }

        private void NotifyForm_Loaded_1(object sender, RoutedEventArgs e)
        {

        }
    }
}
