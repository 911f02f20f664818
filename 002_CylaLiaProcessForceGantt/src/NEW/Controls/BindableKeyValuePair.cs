using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>A key and a value that a view can bind to and change (a filter entry and its check mark).</summary>
    public class BindableKeyValuePair<TKey, TValue> : INotifyPropertyChanged
    {
        private TValue _value;

        public BindableKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            _value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TKey Key { get; private set; }

        public TValue Value
        {
            get { return _value; }
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
    }
}
