/*
 * Base class that raises PropertyChanged for a given property name, and does nothing when no
 * handler is subscribed.
 */
namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Framework
{
    using System.ComponentModel;

    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
