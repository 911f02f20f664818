/*
 * Describes one predecessor link of a Gantt task: the task it points to, its dependency type, a
 * lag and free content. It implements IPredecessorItem and INotifyPropertyChanged. Setters store
 * into private fields and raise notifications through OnPropertyChanged. DependencyType notifies
 * on every set, and Lag notifies only when its value changes. TaskItem and Content update
 * silently.
 */
using DlhSoft.Windows.Data;
using System;
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    internal class PredecessorsItem : IPredecessorItem, INotifyPropertyChanged
    {
        private DependencyType _depType;
        private ITaskItem _taksitem;
        private object _content;
        /// <summary>
        /// Lag starts at zero, so a new link has no delay until one is set.
        /// </summary>
        private TimeSpan _lag = TimeSpan.Zero;

        public DependencyType DependencyType
        {
            get
            {
                return _depType;
            }
            set
            {
                _depType = value;
                OnPropertyChanged(nameof(DependencyType));
            }
        }

        public TimeSpan Lag
        {
            get
            {
                return _lag;
            }
            set
            {
                // TimeSpan compares by ticks, so setting 30 minutes twice raises the event only
                // the first time.
                if (_lag != value)
                {
                    _lag = value;
                    OnPropertyChanged(nameof(Lag));
                }
            }
        }

        public ITaskItem TaskItem
        {
            get
            {
                return _taksitem;
            }
            set
            {
                // Reference comparison; no notification follows, so listeners are not told the
                // target task changed.
                if (_taksitem != value)
                {
                    _taksitem = value;
                }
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
