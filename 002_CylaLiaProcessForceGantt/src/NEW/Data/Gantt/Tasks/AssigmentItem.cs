/*
 * Holds one assignment of a resource to a Gantt task, implementing the DlhSoft IAssignmentItem and
 * INotifyPropertyChanged so bound views can observe it. Each property keeps its value in a private
 * field, and OnPropertyChanged is the single route to subscribers. ResourceItem and Content notify
 * on every set, and AllocationUnits never notifies.
 */
using DlhSoft.Windows.Data;
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    public class AssigmentItem : IAssignmentItem, INotifyPropertyChanged
    {
        private double _alocationUnits;
        private IResourceItem _resourceItem;
        private object _content;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed after the null check cannot
            // make the call throw.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public double AllocationUnits
        {
            get
            {
                return _alocationUnits;
            }
            set
            {
                // The new value is stored only if it differs, and no PropertyChanged is raised for
                // this property either way.
                if (_alocationUnits != value)
                {
                    _alocationUnits = value;
                }
            }
        }
        public IResourceItem ResourceItem
        {
            get
            {
                return _resourceItem;
            }
            set
            {
                // Reference comparison; the notification below still fires when the same instance
                // is assigned again.
                if (_resourceItem != value)
                {
                    _resourceItem = value;
                }
                OnPropertyChanged(nameof(ResourceItem));
            }
        }

        public object Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content != value)
                {
                    _content = value;
                }
                OnPropertyChanged(nameof(Content));
            }
        }
    }
}
