/*
 * Pairs a TimeScaleType value with a description and raises PropertyChanged on each assignment of
 * either property, so list bindings can show and select time scale options.
 */
using System;
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Internals
{
   public class TimeScaleEntry : INotifyPropertyChanged
    {
        private TimeScaleType _Type;
        private string _Description;

        public TimeScaleType Type
        {
            get
            {
                return _Type;
            }

            set
            {
                // There is no equality check, so assigning the same value still notifies
                // listeners.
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
