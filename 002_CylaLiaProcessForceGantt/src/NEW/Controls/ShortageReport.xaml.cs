/*
 * Code-behind for a WPF user control that reports shortages. Whenever the item-group list box
 * selection changes, the chosen groups are copied into the shortage manager of the GantModel data
 * context, and the shortage results are then rebuilt.
 */
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.WrappedObjectModel;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.LiveChart;
using CylaLia.ProcessForce.Gantt.NEW.tmp;
using CylaLia.ProcessForce.Gantt.NEW.ViewModel.Gantt.Helpers;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for ShortageReport.xaml
    /// </summary>
    public partial class ShortageReport : UserControl
    {

        public ShortageReport()
        {
            InitializeComponent();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = DataContext as GantModel;
            if(model!=null)
            {
                // The manager's selection is cleared and refilled from the list box. After each
                // change it then matches the whole current selection, not just the items this
                // event added or removed.
                model.ShortageManager.SelectedItemGroups.Clear();
                foreach (var item in ItemGroupsListBox.SelectedItems)
                {
                    model.ShortageManager.SelectedItemGroups.Add(item as ItemGroupElem);
                }
          
                model.ShortageManager.BuildShortagesResults();
            }
        }
    }
}
