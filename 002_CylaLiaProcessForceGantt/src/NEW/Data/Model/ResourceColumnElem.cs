/*
 * Holds one resource column's settings (id, name, description, visibility, active and enabled
 * flags, and position) as an object that raises change notifications. Each property setter stores
 * the value and then raises PropertyChanged with the property's name, even when the new value
 * equals the old one. The class is serializable, but its event field is left out, so a serialized
 * copy carries only the data and comes back with no subscribers.
 */
using System;
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    [Serializable]
    public class ResourceColumnElem : INotifyPropertyChanged
    {
        private int _ID;
        private string _ColumnName;
        private string _Description;
        private bool _IsVisible;
        private bool _IsActive;
        private bool _IsEnabled;
        private int _position;

        /// <summary>
        /// Leaves every field at its default (0, null, false) for callers that fill the properties
        /// afterwards.
        /// </summary>
        public ResourceColumnElem()
        {

        }

        /// <summary>
        /// Assigns through the properties, so each assignment calls OnPropertyChanged; no handler
        /// can be attached yet, so those calls find a null event and do nothing.
        /// </summary>
        public ResourceColumnElem(int id, string columnName, string descirption, bool isVisible, bool isActive, bool isEnabled, int position)
        {
            ID = id;
            ColumnName = columnName;
            Description = descirption;
            IsVisible = isVisible;
            IsActive = isActive;
            IsEnabled = isEnabled;
            Position = position;

        }

        public int ID
        {
            get { return _ID; }
            set { _ID = value; OnPropertyChanged("ID"); }
        }
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; OnPropertyChanged("ColumnName"); }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; OnPropertyChanged("Description"); }
        }
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { _IsVisible = value; OnPropertyChanged("IsVisible"); }
        }
        public bool IsActive
        {
            get { return _IsActive; }
            set { _IsActive = value; OnPropertyChanged("IsActive"); }
        }
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { _IsEnabled = value; OnPropertyChanged("IsEnabled"); }
        }
        public int Position
        {
            get { return _position; }
            set { _position = value; OnPropertyChanged("Position"); }
        }



        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null test, so a handler removed on another
        /// thread between the test and the call cannot cause a null reference.
        /// </summary>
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
