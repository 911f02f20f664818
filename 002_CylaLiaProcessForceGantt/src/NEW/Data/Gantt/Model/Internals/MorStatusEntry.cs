/*
 * Holds one manufacturing order status value together with its display text, and raises
 * PropertyChanged whenever either is set so bound views refresh.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using System;
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Internals
{
    public class MorStatusEntry : INotifyPropertyChanged
    {
        private ManufacturingOrderStatus _Type;
        private string _Description;

        public ManufacturingOrderStatus Type
        {
            get
            {
                return _Type;
            }

            set
            {
                // The event is raised on every set, even when the new value equals the old one.
                _Type = value;
                OnPropertyChanged("Type");
            }
        }
        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


    }
}
