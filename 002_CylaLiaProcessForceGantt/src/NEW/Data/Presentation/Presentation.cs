using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Presentation
{
    /// <summary>The detail panels shown for a task (order data, items, sales orders, operations, resources).</summary>
    public class Presentation
    {
        public List<PresentationContent> Content { get; } = new List<PresentationContent>();
    }

    /// <summary>One panel: its name, its kind (ContentType), column headers and rows.</summary>
    public class PresentationContent
    {
        public PresentationContent(object owner)
        {
            Owner = owner;
        }

        /// <summary>The model that built the panel.</summary>
        public object Owner { get; private set; }

        public string ContentName { get; set; }

        public string ContentType { get; set; }

        public List<PresentationHeaderItem> Header { get; set; } = new List<PresentationHeaderItem>();

        public List<PresentationRow> Rows { get; set; } = new List<PresentationRow>();
    }

    /// <summary>A column header of a panel.</summary>
    public class PresentationHeaderItem
    {
        public int ID { get; set; }

        public string Description { get; set; }

        public string ToolTipText { get; set; }
    }

    /// <summary>A row of a panel: its cells.</summary>
    public class PresentationRow
    {
        public List<PresentationItem> Row { get; } = new List<PresentationItem>();
    }

    /// <summary>
    /// A cell of a panel row. A cell bound to a task property reads its text through the task's
    /// value getter and reads it again whenever the task says that property changed.
    /// </summary>
    public class PresentationItem : INotifyPropertyChanged
    {
        private readonly string _propertyName;
        private readonly Func<string, string> _getValue;
        private string _text;

        public PresentationItem()
        {
        }

        public PresentationItem(string id, string propertyName, Func<string, string> getValue)
        {
            ID = id;
            _propertyName = propertyName;
            _getValue = getValue;
            _text = getValue(propertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ID { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Text"));
            }
        }

        public string ToolTipText { get; set; }

        /// <summary>The document key of a cell that shows a document number.</summary>
        public string DocEntry { get; set; }

        /// <summary>Reads the text again when the task's bound property changed.</summary>
        public void ExternalPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_getValue != null && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _propertyName))
                Text = _getValue(_propertyName);
        }
    }
}
