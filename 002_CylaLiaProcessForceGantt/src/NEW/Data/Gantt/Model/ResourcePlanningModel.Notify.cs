/*
 * Raises PropertyChanged for the planning model; the property setters of the class call
 * OnPropertyChanged after storing their values.
 */
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class ResourcePlanningModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // No event is raised while nothing listens.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
