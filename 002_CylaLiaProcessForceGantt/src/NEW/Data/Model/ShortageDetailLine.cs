/*
 * Models one item's shortage line and turns its MRP queue into two document lists, past (obsolete)
 * documents and current ones, with change notification on every field. BuildDetailsLists reads the
 * owning manager's configuration and company date and splits the path queue. It keeps at most the
 * last 100 obsolete entries and wraps each entry in a ShortageDetailLineDoc with its translated
 * type, key, warehouse and supply or demand quantity. It also sets OutstandingQty from the last
 * obsolete entry and OpeningBalanceQty from the first current one. Later toggles on obsolete rows
 * change OpeningBalanceQty and the current rows' available quantities through their Parent link.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools.MRP.Obj;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    public class ShortageDetailLine : INotifyPropertyChanged
    {
        /// <summary>
        /// Manager that BuildDetailsLists uses for its Configuration and company token, so it must
        /// be set before that call. It is a separate member from the Parent property, which
        /// ShortageDetailLineDoc uses to reach BuildGraph.
        /// </summary>
        internal ShortageManager ShortageManager;
        /// <summary>
        /// Holds the queue (List and ObsoleteList) that BuildDetailsLists splits; it must be
        /// non-null before that call.
        /// </summary>
        public IPathItem Path { get; set; }
        public IMRPEntity Entity { get; set; }
        private string _itemCode;
        private string _revision;
        private bool _isProductionEquipment;
        private DateTime _demandDate;
        private decimal _totalDemand;
        private decimal _shortageQty;
        private decimal _totalSupplyQty;
        private decimal _firstDeliveryQty;
        private DateTime _firstDeliveryDate;
        private string _mORStatus;
        private int _morPriority;
        private string _morSourceOfDemand;
        private int _docEntry;
        private string _docKey;
        private string _warehouse;
        private string _documentType;
        private string _producedItem;
        private string _producedRevision;
        private int _firstDeliveryDelay;
        private decimal _outstandingQty;
        private decimal _openingBalanceQty;
        private string _docTypeTranslated;
        private string _docType;
        private DateTime _openingBalanceDate;

        public string ItemCode
        {
            get { return _itemCode; }
            set { _itemCode = value; OnPropertyChanged("ItemCode"); }
        }
        public string Revision
        {
            get { return _revision; }
            set { _revision = value; OnPropertyChanged("Revision"); }
        }
        public bool IsProductionEquipment
        {
            get { return _isProductionEquipment; }
            set { _isProductionEquipment = value; OnPropertyChanged("IsProductionEquipment"); }
        }
        public DateTime DemandDate
        {
            get { return _demandDate; }
            set { _demandDate = value; OnPropertyChanged("DemandDate"); }
        }
        public decimal TotalDemand
        {
            get { return _totalDemand; }
            set { _totalDemand = value; OnPropertyChanged("TotalDemand"); }
        }
        public decimal ShortageQty
        {
            get { return _shortageQty; }
            set { _shortageQty = value; OnPropertyChanged("ShortageQty"); }
        }
        public decimal TotalSupplyQty
        {
            get { return _totalSupplyQty; }
            set { _totalSupplyQty = value; OnPropertyChanged("TotalSupplyQty"); }
        }
        public decimal FirstDeliveryQty
        {
            get { return _firstDeliveryQty; }
            set { _firstDeliveryQty = value; OnPropertyChanged("FirstDeliveryQty"); }
        }
        public DateTime FirstDeliveryDate
        {
            get { return _firstDeliveryDate; }
            set { _firstDeliveryDate = value; OnPropertyChanged("FirstDeliveryDate"); }
        }
        public string MORStatus
        {
            get { return _mORStatus; }
            set { _mORStatus = value; OnPropertyChanged("MORStatus"); }
        }
        public int MORPriority
        {
            get { return _morPriority; }
            set { _morPriority = value; OnPropertyChanged("MORPriority"); }
        }
        public string MorSourceOfDemand
        {
            get { return _morSourceOfDemand; }
            set { _morSourceOfDemand = value; OnPropertyChanged("MorSourceOfDemand"); }
        }
        public int DocEntry
        {
            get { return _docEntry; }
            set { _docEntry = value; OnPropertyChanged("DocEntry"); }
        }
        public string DocKey
        {
            get { return _docKey; }
            set { _docKey = value; OnPropertyChanged("DocKey"); }
        }
        public string Warehouse
        {
            get { return _warehouse; }
            set { _warehouse = value; OnPropertyChanged("Warehouse"); }
        }
        public string DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; OnPropertyChanged("DocumentType"); }
        }
        public string ProducedItem
        {
            get { return _producedItem; }
            set { _producedItem = value; OnPropertyChanged("ProducedItem"); }
        }
        public string ProducedRevision
        {
            get { return _producedRevision; }
            set { _producedRevision = value; OnPropertyChanged("ProducedRevision"); }
        }
        public int FirstDeliveryDelay
        {
            get { return _firstDeliveryDelay; }
            set { _firstDeliveryDelay = value; OnPropertyChanged("FirstDeliveryDelay"); }
        }
        public decimal OutstandingQty
        {
            get { return _outstandingQty; }
            set { _outstandingQty = value; OnPropertyChanged("OutstandingQty"); }
        }
        public decimal OpeningBalanceQty
        {
            get { return _openingBalanceQty; }
            set { _openingBalanceQty = value; OnPropertyChanged("OpeningBalanceQty"); }
        }

        public string DocTypeTranslated
        {
            get { return _docTypeTranslated; }
            set { _docTypeTranslated = value; OnPropertyChanged("DocTypeTranslated"); }
        }

        public string DocType
        {
            get { return _docType; }
            set { _docType = value; OnPropertyChanged("DocType"); }
        }

        public DateTime OpeningBalanceDate
        {
            get { return _openingBalanceDate; }
            set
            {
                _openingBalanceDate = value;
                OnPropertyChanged("OpeningBalanceDate");
            }
        }

        /// <summary>
        /// Both collections are created with the object and are later only cleared and refilled, so
        /// bindings to these instances stay valid across rebuilds unless a caller replaces them
        /// through these setters.
        /// </summary>
        public ObservableCollection<ShortageDetailLineDoc> ObsoleteDocs { get => _obsoleteDocs; set { _obsoleteDocs = value; OnPropertyChanged("ObsoleteDocs"); } }
        public ObservableCollection<ShortageDetailLineDoc> ActualDocs { get => _actualDocs; set { _actualDocs = value; OnPropertyChanged("ActualDocs"); } }
        public ShortageManager Parent { get; internal set; }

        private ObservableCollection<ShortageDetailLineDoc> _obsoleteDocs = new ObservableCollection<ShortageDetailLineDoc>();
        private ObservableCollection<ShortageDetailLineDoc> _actualDocs = new ObservableCollection<ShortageDetailLineDoc>();

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Rebuilds ObsoleteDocs and ActualDocs from Path.Queue. It clears both collections first,
        /// so calling it again replaces the earlier content instead of appending to it.
        /// </summary>
        internal void BuildDetailsLists()
        {
            _obsoleteDocs.Clear();
            _actualDocs.Clear();
            var obsoletedocuments = new List<IMRPEntity>();
            var actualdocuments = new List<IMRPEntity>();
            // When obsolete documents are included, both lists come from Queue.List, split at the
            // company date: earlier dates are obsolete, and that date or later is current.
            // Otherwise the obsolete list is Queue.ObsoleteList and every Queue.List entry counts
            // as current.
            if (ShortageManager.Configuration.IncludeObsoleteDocuments)
            {
                obsoletedocuments = Path.Queue.List.Where(p => p.Date< ConnectionHolder.GetCompanyDate(ShortageManager._company.Token)).ToList();
                actualdocuments = Path.Queue.List.Where(p => p.Date >= ConnectionHolder.GetCompanyDate(ShortageManager._company.Token)).ToList();

            }
            else
            {
                obsoletedocuments = Path.Queue.ObsoleteList.ToList();
                actualdocuments = Path.Queue.List.ToList();
            }
            // When there are no obsolete documents, OutstandingQty is left untouched and keeps its
            // previous value.
            if (obsoletedocuments.Any())
            {


                // Read before trimming; the trim keeps the tail, so the last element is the same
                // either way.
                OutstandingQty = obsoletedocuments.Last().FreeQuantity;
                // Keeps only the last 100 entries in queue order. With 250 entries it skips max(0,
                // 150) = 150 and takes 100, leaving entries 151 to 250; with 40 entries it skips 0
                // and all 40 stay.
                obsoletedocuments = obsoletedocuments.Skip(Math.Max(0, obsoletedocuments.Count() - 100)).Take(100).ToList();
            }
     
            foreach (var e in obsoletedocuments)
            {
                var el = new ShortageDetailLineDoc();
                // Only obsolete rows get a Parent, so only their IncludeInOpenBalance changes feed
                // back into this line's balances and the graph.
                el.Parent = this;
                el.Date = e.Date;
                // Uses the translated document type name when the shared translation table has
                // one; otherwise it uses the raw type.
                if (GantModel.DocumentTypesTranslations.ContainsKey(e.Reference.Header.DocType))
                {
                    el.DocTypeTranslated = GantModel.DocumentTypesTranslations[e.Reference.Header.DocType];
                }
                else
                {
                    el.DocTypeTranslated = e.Reference.Header.DocType;
                }
                el.DocType = GetDocType(e.Reference.Header.DocType);
                // Shows the document number when it is positive; when DocNum is 0, the header Key
                // is used instead.
                el.DocKey = e.Reference.Header.DocNum > 0
                                ? e.Reference.Header.DocNum.ToString()
                                : e.Reference.Header.Key;
                el.DocEntry = e.Reference.Header.DocEntry;
                el.Warehouse = e.Reference.WhsCode;
                // An incoming entry counts as supply and any other direction as demand. The other
                // quantity stays 0, and RefreshParent depends on that when it picks the sign.
                if (e.Direction == API.Tools.MRP.Data.Direction.In)
                {
                    el.SupplyQuantity = e.Quantity;
                }
                else
                {
                    el.DemandQuantity = e.Quantity;
                }
                // Refresh is switched off while the starting flag is set, so filling the list does
                // not change OpeningBalanceQty, shift available quantities or rebuild the graph
                // once per row. It is switched back on so that later toggles do take effect.
                el.RefreshEnabled = false;
                el.IncludeInOpenBalance = ShortageManager.Configuration.IncludeObsoleteDocuments;
                el.RefreshEnabled = true;
                el.OnHandAvailableQty = e.FreeQuantity;
                el.OutstandingQty = e.FreeQuantity;
                ObsoleteDocs.Add(el);
            }
            // When there are no current documents, OpeningBalanceQty keeps its previous value.
            if (actualdocuments.Any())
            {


                // The opening balance is the in-stock quantity of the first current entry in queue
                // order.
                OpeningBalanceQty = actualdocuments.First().In_StockQuantity;

            }
            foreach (var e in actualdocuments)
            {
                // Current rows get no Parent, so RefreshParent does nothing for them even after
                // refresh is turned back on.
                var el = new ShortageDetailLineDoc();
                el.Date = e.Date;
                if (GantModel.DocumentTypesTranslations.ContainsKey(e.Reference.Header.DocType))
                {
                    el.DocTypeTranslated = GantModel.DocumentTypesTranslations[e.Reference.Header.DocType];
                }
                else
                {
                    el.DocTypeTranslated = e.Reference.Header.DocType;
                }
                el.DocType = GetDocType(e.Reference.Header.DocType);
                el.DocKey = e.Reference.Header.DocNum > 0
                                ? e.Reference.Header.DocNum.ToString()
                                : e.Reference.Header.Key;
                el.DocEntry = e.Reference.Header.DocEntry;
                el.Warehouse = e.Reference.WhsCode;
                if (e.Direction == API.Tools.MRP.Data.Direction.In)
                {
                    el.SupplyQuantity = e.Quantity;
                }
                else
                {
                    el.DemandQuantity = e.Quantity;
                }
                el.RefreshEnabled = false;
                // Current rows always start included. Because the stored default is false this is
                // a real change, but with no Parent and refresh off it only raises
                // PropertyChanged.
                el.IncludeInOpenBalance = true;
                el.RefreshEnabled = true;
                el.OnHandAvailableQty = e.FreeQuantity;
                // Manufacturing-order headers add status, priority, produced item and produced
                // revision; other document types leave these fields at their defaults.
                if (e.Reference.Header is ManufacturingOrder)
                {
                    el.MORStatus = (e.Reference.Header as ManufacturingOrder).U_Status.ToString();
                    el.MORPriority = (e.Reference.Header as ManufacturingOrder).Priority;
                    el.ProducedItem = (e.Reference.Header as ManufacturingOrder).U_ItemCode;
                    el.ProducedRevision = (e.Reference.Header as ManufacturingOrder).U_Revision;
                }
                ActualDocs.Add(el);
            }
        }


        /// <summary>
        /// Maps both blanket agreement type names to one fixed type code; every other value, null
        /// included, is returned unchanged.
        /// </summary>
        public string GetDocType(string docType)
        {
            if (docType == "BlanketSalesAgreements" || docType == "BlanketPurchaseAgreements")
            {
                return "1250000025";
            }
            return docType;
        }
    }
}
