/*
 * Bindable, XML-serializable node for a diagram whose right-click events are sent as
 * "batchTraceabilityControl". Every property setter compares with the stored value and raises
 * PropertyChanged only on a real change. The parameterless constructor, which every other
 * constructor chains to, builds three right-click commands and fills the title fields from
 * translations. The data constructors then write the value fields directly. ItemName shows a
 * shortened name, while XmlItemName carries the full one through XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.PipeEvents;
using CylaLia.Core.UI.PipeEvents.Client;
using CylaLia.ProcessForce.Gantt.UI.Base;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Model
{
    [Serializable()]
    public class PertData : INotifyPropertyChanged
    {
        private string _id;
        private string _itemCode;
        private string _itemName;
        private double _quantity;
        private string _uom;
        private string _type;
        private string _manufacturingDate;
        private string _expiryDate;
        private string _supplierBatch;
        private string _status;
        /// <summary>
        /// The parameterless constructor sets this to an empty list, but the list-taking
        /// constructors and the setter can replace it with any list, including null.
        /// </summary>
        private List<string> _predecessorId;
        private bool _isSelected;
        private string _descriptionTitle;
        private string _quantityTitle;
        private string _uomTitle;
        private string _typeTitle;
        private string _manufacturingDateTitle;
        private string _expiryDateTitle;
        private string _batchTitle;
        private string _suppBatchTitle;
        private string _suppBatchNum;
        private string _revisionTitle;
        private string _revision;

        /// <summary>
        /// XmlIgnore keeps the commands out of XML. XmlSerializer builds objects through the
        /// parameterless constructor, so a loaded node gets fresh commands.
        /// </summary>
        [XmlIgnore]
        public BaseCommand RightClick { get; set; }
        [XmlIgnore]
        public BaseCommand ShiftRightClick { get; set; }
        [XmlIgnore]
        public BaseCommand ControlRightClick { get; set; }

        /// <summary>
        /// Builds the message for a plain right click. The three builders differ only in EventType
        /// (rightClick, shiftrightClick, controlrightClick). Each reads _itemCode and
        /// _supplierBatch when it is called, so the message carries the values current when the
        /// command runs, not those at construction.
        /// </summary>
        private Message GetRightClickMessage()
        {
            var result = new Message();
            result.EventSender = "batchTraceabilityControl";
            result.EventType = "rightClick";
            result.Parameters = new Dictionary<string, Object>();
            result.Parameters.Add("ItemCode", _itemCode);
            // The Batch parameter takes the supplier batch field, not SuppBatchNum.
            result.Parameters.Add("Batch", _supplierBatch);
            return result;
        }

        private Message GetShiftRightClickMessage()
        {
            var result = new Message();
            result.EventSender = "batchTraceabilityControl";
            result.EventType = "shiftrightClick";
            result.Parameters = new Dictionary<string, Object>();
            result.Parameters.Add("ItemCode", _itemCode);
            result.Parameters.Add("Batch", _supplierBatch);
            return result;
        }

        private Message GetControlRightClickMessage()
        {
            var result = new Message();
            result.EventSender = "batchTraceabilityControl";
            result.EventType = "controlrightClick";
            result.Parameters = new Dictionary<string, Object>();
            result.Parameters.Add("ItemCode", _itemCode);
            result.Parameters.Add("Batch", _supplierBatch);
            return result;
        }

        /// <summary>
        /// Every other constructor chains here, so every instance, including those XmlSerializer
        /// creates, has the list, the commands and the translated titles.
        /// </summary>
        public PertData()
        {
            _predecessorId = new List<string>();

            // Each command wraps a lambda that ignores its argument x and sends one message. The
            // three commands differ only in which builder they call.
            RightClick =
                new BaseCommand(
                    (x) =>
                    {
                        // The message goes through EventClient.SendMessage, using the ServerName
                        // and ServerPassword values read from BatchTraceabilityHost each time the
                        // command runs.
                        EventClient.SendMessage(BatchTraceabilityHost.ServerName, BatchTraceabilityHost.ServerPassword,
                            GetRightClickMessage());
                    });

            ShiftRightClick =
                new BaseCommand(
                    (x) =>
                    {
                        EventClient.SendMessage(BatchTraceabilityHost.ServerName, BatchTraceabilityHost.ServerPassword,
                            GetShiftRightClickMessage());
                    });

            ControlRightClick =
                new BaseCommand(
                    (x) =>
                    {
                        EventClient.SendMessage(BatchTraceabilityHost.ServerName, BatchTraceabilityHost.ServerPassword,
                            GetControlRightClickMessage());
                    });

            // The titles are read from the translation service once, in the language active at
            // construction. Unlike OperationData's labels, they are not looked up again later.
            _descriptionTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_DescriptionTitle");
            _quantityTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_QuantityTitle");
            _uomTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_UomTitle");
            _typeTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_TypeTitle");
            _manufacturingDateTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_ManufacturingDateTitle");
            _expiryDateTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_ExpiryDateTitle");
            _batchTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_BatchTitle");
            _suppBatchTitle = Translation.GetTranslatedMessage("DORBEFEN_PERT_SuppBatchTitle");
            _revisionTitle = Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_REVISION_FIELD");
        }
        /// <summary>
        /// The argument order differs from the list-taking constructors: suppBatch comes before
        /// manDate and expDate. This is the only constructor that sets _suppBatchNum and _revision.
        /// It keeps the empty predecessor list from this() and leaves IsSelected false.
        /// </summary>
        public PertData(string id, string itemCode, string itemName, double qty, string uom, string type, string suppBatch,
            string manDate, string expDate, string status, string suppBatchNum, string revision)
            : this()
        {
            _id = id;
            _itemCode = itemCode;
            _itemName = itemName;
            _quantity = qty;
            _uom = uom;
            _type = type;
            _supplierBatch = suppBatch;
            _manufacturingDate = manDate;
            _expiryDate = expDate;
            _status = status;
            _suppBatchNum = suppBatchNum;
            _revision = revision;
        }
        /// <summary>
        /// This takes manDate, expDate, then suppBatch. The given predecessorId list replaces the
        /// empty one from this(), so passing null leaves PredecessorId null.
        /// </summary>
        public PertData(string id, string itemCode, string itemName, double qty, string uom, string type, string manDate, string expDate, string suppBatch, string status, List<string> predecessorId)
            : this()
        {
            // Fields are written directly instead of through the setters, so no PropertyChanged
            // event fires during construction.
            _id = id;
            _itemCode = itemCode;
            _itemName = itemName;
            _quantity = qty;
            _uom = uom;
            _type = type;
            _manufacturingDate = manDate;
            _expiryDate = expDate;
            _supplierBatch = suppBatch;
            _status = status;
            _predecessorId = predecessorId;
            _isSelected = false;
        }

        /// <summary>
        /// Delegates to the previous constructor, which sets _isSelected to false, then overwrites
        /// it with the given value.
        /// </summary>
        public PertData(string id, string itemCode, string itemName, double qty, string uom, string type, string manDate, string expDate, string suppBatch, string status, List<string> predecessorId, bool isSelected)
            :this(id, itemCode, itemName, qty, uom, type, manDate, expDate, suppBatch, status, predecessorId)
        {
            _isSelected = isSelected;
        }

        public string Id
        {
            get { return _id; }
            set
            {
                // This guard is repeated in every setter below: assigning an equal value returns
                // without raising PropertyChanged. Strings compare by content here.
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public string ItemCode
        {
            get { return _itemCode; }
            set
            {
                if (_itemCode == value)
                    return;

                _itemCode = value;
                OnPropertyChanged("ItemCode");
            }
        }

        /// <summary>
        /// XML skips this property because its getter may shorten the name. The full text is
        /// written through XmlItemName instead.
        /// </summary>
        [XmlIgnore]
        public string ItemName
        {
            // A null or empty name gives "". A name longer than 20 characters gives its first 20
            // plus "...": for example, a 25-character name comes back as 23 characters. A name of
            // exactly 20 characters is returned unchanged.
            get
            {
                if (string.IsNullOrEmpty(_itemName))
                {
                    return "";
                }

                if (_itemName.Length > 20)
                {
                    return string.Format("{0}...", _itemName.Substring(0, 20));
                }
                return _itemName;
            }
            set
            {
                if (_itemName == value)
                    return;

                _itemName = value;
                OnPropertyChanged("ItemName");
            }
        }

        /// <summary>
        /// The XML form of ItemName: the full name from the field, so a save and load keeps it.
        /// </summary>
        [XmlElement("ItemName")]
        public string XmlItemName
        {
            get { return _itemName; }
            // Routing through the ItemName setter means a changed value raises PropertyChanged for
            // "ItemName", not "XmlItemName".
            set { ItemName = value; }
        }

        public double Quantity
        {
            get { return _quantity; }
            set
            {
                // Doubles compare exactly, so even the smallest difference counts as a change and
                // raises the event.
                if (_quantity == value)
                    return;

                _quantity = value;
                OnPropertyChanged("Quantity");
            }
        }

        public string UoM
        {
            get { return _uom; }
            set
            {
                if (_uom == value)
                    return;

                _uom = value;
                OnPropertyChanged("UoM");
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                    return;

                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public string ManufacturingDate
        {
            get { return _manufacturingDate; }
            set
            {
                if (_manufacturingDate == value)
                    return;

                _manufacturingDate = value;
                OnPropertyChanged("ManufacturingDate");
            }
        }

        public string ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                if (_expiryDate == value)
                    return;

                _expiryDate = value;
                OnPropertyChanged("ExpiryDate");
            }
        }

        public string SupplierBatch
        {
            get { return _supplierBatch; }
            set
            {
                if (_supplierBatch == value)
                    return;

                _supplierBatch = value;
                OnPropertyChanged("SupplierBatch");
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;

                _status = value;
                OnPropertyChanged("Status");
            }
        }

        public List<string> PredecessorId
        {
            get { return _predecessorId; }
            set
            {
                // This compares references. Assigning a different list with the same contents
                // still raises the event, while adding or removing items in the current list
                // raises nothing.
                if (_predecessorId == value)
                    return;

                _predecessorId = value;
                OnPropertyChanged("PredecessorId");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The title properties are public and read-write, so XmlSerializer writes them, and a load
        /// replaces the constructor's translated text with the stored text.
        /// </summary>
        public string DescriptionTitle
        {
            get { return _descriptionTitle; }
            set
            {
                if (_descriptionTitle == value)
                    return;

                _descriptionTitle = value;
                OnPropertyChanged("DescriptionTitle");
            }
        }

        public string QuantityTitle
        {
            get { return _quantityTitle; }
            set
            {
                if (_quantityTitle == value)
                    return;

                _quantityTitle = value;
                OnPropertyChanged("QuantityTitle");
            }
        }

        public string UomTitle
        {
            get { return _uomTitle; }
            set
            {
                if (_uomTitle == value)
                    return;

                _uomTitle = value;
                OnPropertyChanged("UomTitle");
            }
        }

        public string TypeTitle
        {
            get { return _typeTitle; }
            set
            {
                if (_typeTitle == value)
                    return;

                _typeTitle = value;
                OnPropertyChanged("TypeTitle");
            }
        }

        public string ManufacturingDateTitle
        {
            get { return _manufacturingDateTitle; }
            set
            {
                if (_manufacturingDateTitle == value)
                    return;

                _manufacturingDateTitle = value;
                OnPropertyChanged("ManufacturingDateTitle");
            }
        }

        public string ExpiryDateTitle
        {
            get { return _expiryDateTitle; }
            set
            {
                if (_expiryDateTitle == value)
                    return;

                _expiryDateTitle = value;
                OnPropertyChanged("ExpiryDateTitle");
            }
        }

        public string BatchTitle
        {
            get { return _batchTitle; }
            set
            {
                if (_batchTitle == value)
                    return;

                _batchTitle = value;
                OnPropertyChanged("BatchTitle");
            }
        }

        public string SuppBatchTitle
        {
            get { return _suppBatchTitle; }
            set
            {
                if (_suppBatchTitle == value)
                    return;

                _suppBatchTitle = value;
                OnPropertyChanged("SuppBatchTitle");
            }
        }

        public string RevisionTitle
        {
            get { return _revisionTitle; }
            set
            {
                if (_revisionTitle == value)
                    return;

                _revisionTitle = value;
                OnPropertyChanged("RevisionTitle");
            }
        }

        public string Revision
        {
            get { return _revision; }
            set
            {
                if (_revision == value)
                    return;

                _revision = value;
                OnPropertyChanged("Revision");
            }
        }

        public string SuppBatchNum
        {
            get { return _suppBatchNum; }
            set
            {
                if (_suppBatchNum == value)
                    return;

                _suppBatchNum = value;
                OnPropertyChanged("SuppBatchNum");
            }
        }

        /// <summary>
        /// The class declares INotifyPropertyChanged, so WPF bindings pick up this
        /// event through the interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached, and does nothing
        /// when none is. Being protected internal, it can be called from derived types and from
        /// anywhere in this assembly.
        /// </summary>
        protected internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
