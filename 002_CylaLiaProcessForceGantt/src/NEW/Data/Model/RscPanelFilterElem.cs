/*
 * Represents one filter row of a resource panel: a field, a rule, a value, an upper value and a
 * list of values to choose from, all with change notification. The Clear command resets only the
 * rule and the two values. The field, the description and the available values stay as they were.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CylaLia.ProcessForce.Gantt.UI.Base;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    public class RscPanelFilterElem : INotifyPropertyChanged
    {
        public BaseCommand Clear { get; set; }

        private string _description;
        private string _Field;
        private string _Rule;
        private string _Value;
        private string _ValueTo;
        private ObservableCollection<string> _AvailableValues;

        public RscPanelFilterElem()
        {
            // Binds the command to ExecClear in the constructor, so it can be used as soon as the
            // row exists.
            Clear = new BaseCommand(ExecClear);
        }

        private void ExecClear(object obj)
        {
            // Rule is reset to a one-character string built from code 160 rather than to empty,
            // while Value and ValueTo become empty; each assignment raises its own
            // PropertyChanged.
            Rule = Convert.ToChar(160).ToString();
            Value = string.Empty;
            ValueTo = string.Empty;
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        public string Field
        {
            get { return _Field; }
            set { _Field = value; OnPropertyChanged("Field"); }
        }

        public string Rule
        {
            get { return _Rule; }
            set { _Rule = value; OnPropertyChanged("Rule"); }
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; OnPropertyChanged("Value"); }
        }

        public string ValueTo
        {
            get { return _ValueTo; }
            set { _ValueTo = value; OnPropertyChanged("ValueTo"); }
        }

        public ObservableCollection<string> AvailableValues
        {
            get { return _AvailableValues; }
            set { _AvailableValues = value; OnPropertyChanged("AvailableValues"); }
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
