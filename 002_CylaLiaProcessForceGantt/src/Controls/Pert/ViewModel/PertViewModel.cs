/*
 * Bindable view model that exposes a single PertChartItem collection and raises PropertyChanged
 * when that collection is replaced.
 */
namespace CylaLia.ProcessForce.Gantt.Controls.Pert.ViewModel
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Framework;
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Logic;
    using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
    using DlhSoft.Windows.Controls.Pert;

    public class PertViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Initialised empty so bindings never read null before a caller assigns a collection.
        /// </summary>
        private ObservableCollection<PertChartItem> _items = new ObservableCollection<PertChartItem>();
        public ObservableCollection<PertChartItem> Items
        {
            get
            {
                return _items;
            }
            set
            {
                // Only replacing the collection raises this notification. Item additions and
                // removals are reported by the ObservableCollection itself.
                _items = value;
                this.OnPropertyChanged("Items");
            }
        }
    }
}
