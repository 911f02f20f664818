using System.ComponentModel;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>A key and a value that a view can bind to and change (a filter entry and its check mark).</summary>
    public class BindableKeyValuePair<TKey, TValue> : INotifyPropertyChanged
    {
        private TValue _value;

        private readonly GantModel _model;

        public BindableKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            _value = value;
        }

        /// <summary>A filter entry of the model's resource list: changing its mark filters the resources again.</summary>
        public BindableKeyValuePair(TKey key, TValue value, GantModel model)
            : this(key, value)
        {
            _model = model;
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
                _model?.RefreshResourceFilter();
            }
        }
    }
}
