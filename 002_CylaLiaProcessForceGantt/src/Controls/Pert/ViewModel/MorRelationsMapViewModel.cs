/*
 * Bindable view model for the order relations map. It holds the PertChartItem collection and a
 * Source string, and raises PropertyChanged whenever either property is assigned.
 */
using CylaLia.ProcessForce.Gantt.Controls.Pert.Logic;
using CylaLia.ProcessForce.Gantt.Controls.Pert.Model;
using DlhSoft.Windows.Controls.Pert;
using System.Collections.ObjectModel;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.ViewModel
{
    public class MorRelationsMapViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Starts as an empty collection, so bindings see no null until a caller assigns another.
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
                // Only replacing the whole collection raises the notification here. Adding or
                // removing items is reported by the ObservableCollection itself.
                _items = value;
                OnPropertyChanged("Items");
            }
        }

        private string _Source;
        public string Source 
        { 
            get 
            { 
                return _Source;
            } 
            set 
            { 
                // The notification is raised even when the new value equals the old one.
                _Source = value;
                OnPropertyChanged("Source");
            } 
        }
    }
}
