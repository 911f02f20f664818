/*
 * Represents one document row under a ShortageDetailLine, holding its date, type, key, warehouse,
 * supply or demand quantity and order details. Its only behavior is the IncludeInOpenBalance
 * toggle. When refresh is enabled and a parent line exists, the row's signed quantity is added to
 * or removed from the parent's OpeningBalanceQty and from the OnHandAvailableQty of every current
 * document under that parent. The manager's graph is then rebuilt.
 */
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    public class ShortageDetailLineDoc : INotifyPropertyChanged
    {
        /// <summary>
        /// Owning line. When it is left null, RefreshParent does nothing, so the row never affects
        /// any balance.
        /// </summary>
        public ShortageDetailLine Parent;
        private string _producedItem;
        private string _producedRevision;
        private string _docTypeTranslated;
        private string _docType;
        private System.DateTime _date;
        private string _docKey;
        private int _docEntry;
        private decimal _supplyQuantity;
        private decimal _demandQuantity;
        private bool _includeInOpenBalance;
        private decimal _outstandingQty;
        private string _warehouse;
        private string _mORStatus;
        private int _morPriority;
        private decimal _onHandAvailableQty;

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

        public System.DateTime Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged("Date"); }
        }

        public string DocKey
        {
            get { return _docKey; }
            set { _docKey = value; OnPropertyChanged("DocKey"); }
        }

        public int DocEntry
        {
            get { return _docEntry; }
            set { _docEntry = value; OnPropertyChanged("DocEntry"); }
        }

        public decimal SupplyQuantity
        {
            get { return _supplyQuantity; }
            set { _supplyQuantity = value; OnPropertyChanged("SupplyQuantity"); }
        }

        public decimal DemandQuantity
        {
            get { return _demandQuantity; }
            set { _demandQuantity = value; OnPropertyChanged("DemandQuantity"); }
        }

        /// <summary>
        /// Each change of value applies the line's quantity unless RefreshEnabled is false; setting
        /// the value it already holds does nothing.
        /// </summary>
        public bool IncludeInOpenBalance
        {
            get { return _includeInOpenBalance; }
            set
            {
                if (_includeInOpenBalance == value) return;
                _includeInOpenBalance = value; OnPropertyChanged("IncludeInOpenBalance");
                RefreshParent();
            }
        }
        /// <summary>
        /// Lets a caller set IncludeInOpenBalance without the balance side effects, as
        /// BuildDetailsLists does while filling rows; the flag is public and nothing resets it
        /// automatically.
        /// </summary>
        public bool RefreshEnabled = true;

        private void RefreshParent()
        {
            if (Parent != null && RefreshEnabled)
            {
                // Supply counts as positive and demand as negative. A row with supply 0 and demand
                // 30 gives -30: including it lowers OpeningBalanceQty by 30, and excluding it
                // raises it by 30. A row with supply 20 gives +20.
                decimal toUpdate = SupplyQuantity > 0
                        ? SupplyQuantity
                        : -1 *
                          DemandQuantity;

                // The flag already holds its new value at this point, so true means the row was
                // just included.
                if (IncludeInOpenBalance)
                {
                    Parent.OpeningBalanceQty += toUpdate;
                }
                else
                {
                    Parent.OpeningBalanceQty -= toUpdate;
                }
                // Every current document under the parent shifts by the same amount, including
                // this row if it is in ActualDocs.
                foreach (var e in Parent.ActualDocs)
                {
                    if (IncludeInOpenBalance)
                    {
                        e.OnHandAvailableQty += toUpdate;
                    }
                    else
                    {
                        e.OnHandAvailableQty -= toUpdate;
                    }
                }
                // Parent.Parent is the line's Parent property (a ShortageManager). It must be
                // non-null here, or this call throws after the balances have already changed.
                Parent.Parent.BuildGraph();
            }
        }

        public decimal OutstandingQty
        {
            get { return _outstandingQty; }
            set { _outstandingQty = value; OnPropertyChanged("OutstandingQty"); }

        }
        
        public string Warehouse
        {
            get { return _warehouse; }
            set { _warehouse = value; OnPropertyChanged("Warehouse"); }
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

        public decimal OnHandAvailableQty
        {
            get { return _onHandAvailableQty; }
            set { _onHandAvailableQty = value; OnPropertyChanged("OnHandAvailableQty"); }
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
