/*
 * Lists the items whose stock runs short. It first signs in to the company through a SAPbobsCOM
 * Company object, using the package's server and database and the typed credentials. It then reads
 * item groups, the on-hand stock of inventory items and the open sales and purchase order lines.
 * Each order line becomes an outgoing or incoming entry on its item's queue, and each queue is
 * calculated from the stock and the company date. Initialize must come first, Connect must succeed
 * before LoadData reads anything, and BuildShortagesResults only filters the items already loaded,
 * which drives the selected line and its balance graph.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Tools.MRP.Data;
using CylaLia.ProcessForce.API.Tools.MRP.Obj;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    /// <summary>
    /// The board's shortage view: signs in to the company with the credentials typed in the login
    /// window, reads the items' stock and open supply (purchase orders) and demand (sales orders),
    /// balances each item's entries in date order and lists the items whose stock goes below zero.
    /// </summary>
    public class ShortageManager : INotifyPropertyChanged
    {
        private bool _isLoginWindowVisible;
        private bool _isErrorLoginWindowVisible;
        private string _errorLoginMsg;
        private ShortageDetailLine _selectedShortage;
        private SchedulingDataPackage _package;
        /// <summary>
        /// Keyed by item code and rebuilt on every LoadData; order lines for codes missing here are
        /// skipped, so only inventory items can appear as shortages.
        /// </summary>
        private readonly Dictionary<string, ShortageItem> _items = new Dictionary<string, ShortageItem>();

        /// <summary>
        /// Set only by a successful Connect; Query dereferences it, so every query runs behind the
        /// Connected check in LoadData.
        /// </summary>
        internal ShortageCompany _company;

        public ShortageConfiguration Configuration { get; } = new ShortageConfiguration();
        public ShortageCredentials Credentials { get; } = new ShortageCredentials();
        public ConnectionStatus ConnectionStatus { get; private set; }

        public ObservableCollection<ItemGroupElem> ItemGroups { get; } = new ObservableCollection<ItemGroupElem>();
        /// <summary>
        /// An empty list means no filter; it is a plain list, so changing it shows nothing until
        /// BuildShortagesResults runs again.
        /// </summary>
        public List<ItemGroupElem> SelectedItemGroups { get; } = new List<ItemGroupElem>();
        public ObservableCollection<ShortageDetailLine> Shortages { get; } = new ObservableCollection<ShortageDetailLine>();
        /// <summary>Running balance of the selected item: its opening balance, then one point per current document.</summary>
        public ObservableCollection<KeyValuePair<DateTime, decimal>> Graph { get; } = new ObservableCollection<KeyValuePair<DateTime, decimal>>();

        public bool IsLoginWindowVisible
        {
            get { return _isLoginWindowVisible; }
            set { _isLoginWindowVisible = value; OnPropertyChanged("IsLoginWindowVisible"); }
        }

        public bool IsErrorLoginWindowVisible
        {
            get { return _isErrorLoginWindowVisible; }
            set { _isErrorLoginWindowVisible = value; OnPropertyChanged("IsErrorLoginWindowVisible"); }
        }

        public string ErrorLoginMsg
        {
            get { return _errorLoginMsg; }
            set { _errorLoginMsg = value; OnPropertyChanged("ErrorLoginMsg"); }
        }

        public ShortageDetailLine SelectedShortage
        {
            get { return _selectedShortage; }
            // Selecting a line redraws the graph at once, so the reselection in
            // BuildShortagesResults also refreshes it.
            set { _selectedShortage = value; OnPropertyChanged("SelectedShortage"); BuildGraph(); }
        }

        /// <summary>Takes the server, company and user of the scheduling package; the results of another package are dropped.</summary>
        public void Initialize(SchedulingDataPackage package)
        {
            _package = package;
            if (package != null)
            {
                Credentials.SLDAddress = package.SLDAddress;
                Credentials.UserName = package.UserName;
            }
            // Only the results are cleared; item groups, the selected groups, the password and any
            // signed-in company stay.
            _items.Clear();
            Shortages.Clear();
            Graph.Clear();
        }

        /// <summary>Signs in to the package's company with the credentials; true when connected.</summary>
        public bool Connect()
        {
            // Stays Connecting only while company.Connect runs; every path below ends in Connected
            // or NotConnected.
            ConnectionStatus = ConnectionStatus.Connecting;
            var company = new SAPbobsCOM.Company();
            // Null credential fields are passed as empty strings.
            company.SLDServer = Credentials.SLDAddress ?? string.Empty;
            company.UserName = Credentials.UserName ?? string.Empty;
            company.Password = Credentials.Password ?? string.Empty;
            if (_package != null)
            {
                company.Server = _package.Server ?? string.Empty;
                company.CompanyDB = _package.Databasename ?? string.Empty;
            }
            // A non-zero return is a failure; the status drops to NotConnected, which blocks
            // LoadData, though _company keeps any earlier company.
            if (company.Connect() != 0)
            {
                ConnectionStatus = ConnectionStatus.NotConnected;
                return false;
            }
            _company = new ShortageCompany { Token = "Shortage", Company = company };
            ConnectionStatus = ConnectionStatus.Connected;
            return true;
        }

        /// <summary>Reads the item groups (when asked), the stock and the open orders, and lists the shortages again.</summary>
        public void LoadData(bool loadItemGroups)
        {
            // Does nothing, with no message, unless Connect succeeded.
            if (ConnectionStatus != ConnectionStatus.Connected)
            {
                return;
            }
            if (loadItemGroups)
            {
                ItemGroups.Clear();
                foreach (var row in Query("SELECT \"ItmsGrpCod\", \"ItmsGrpNam\" FROM \"OITB\" ORDER BY \"ItmsGrpCod\""))
                {
                    ItemGroups.Add(new ItemGroupElem { Code = Convert.ToInt32(row[0]), Name = Convert.ToString(row[1]) });
                }
            }
            // Items must be loaded before the order lines, because AddOpenLines attaches each line
            // only to an item already in the dictionary.
            _items.Clear();
            foreach (var row in Query("SELECT \"ItemCode\", \"ItmsGrpCod\", \"OnHand\" FROM \"OITM\" WHERE \"InvntItem\" = 'Y'"))
            {
                var code = Convert.ToString(row[0]);
                // A repeated code overwrites the earlier item; a null group becomes 0 and a null
                // stock becomes 0.
                _items[code] = new ShortageItem
                {
                    Group = row[1] == null ? 0 : Convert.ToInt32(row[1]),
                    OnHand = row[2] == null ? 0 : Convert.ToDecimal(row[2]),
                    Path = new PathItem(code)
                };
            }
            // Sales order lines are demand (Out) and purchase order lines are supply (In); both
            // are added before the queues are calculated.
            AddOpenLines("ORDR", "SalesOrders", Direction.Out);
            AddOpenLines("OPOR", "PurchaseOrders", Direction.In);
            // The company's current date, not the machine clock, is the date each queue is
            // calculated from.
            var startDate = ConnectionHolder.GetCompanyDate(_company.Token);
            foreach (var item in _items.Values)
            {
                item.Path.Queue.Calculate(item.OnHand, startDate);
            }
            BuildShortagesResults();
        }

        /// <summary>Reads the data again after the board changed, when signed in.</summary>
        public void RefreshShortages(bool loadItemGroups)
        {
            LoadData(loadItemGroups);
        }

        /// <summary>Lists the items of the selected groups (all, when none is selected) whose balance goes below zero.</summary>
        public void BuildShortagesResults()
        {
            Shortages.Clear();
            // Null entries are ignored; an empty set lets every item through.
            var groups = new HashSet<int>(SelectedItemGroups.Where(g => g != null).Select(g => g.Code));
            foreach (var item in _items.Values.Where(i => groups.Count == 0 || groups.Contains(i.Group)).OrderBy(i => i.Path.ItemCode))
            {
                var entries = item.Path.Queue.List;
                // Items that never go below zero are skipped; the first negative entry in the
                // queue's list order gives the demand date and document.
                var firstShort = entries.FirstOrDefault(e => e.FreeQuantity < 0);
                if (firstShort == null)
                {
                    continue;
                }
                var firstDelivery = entries.FirstOrDefault(e => e.Direction == Direction.In);
                // ShortageQty is the deepest negative free quantity: free quantities of -5 and
                // then -12 give 12. The totals sum the quantities of every Out and every In entry.
                var line = new ShortageDetailLine
                {
                    ShortageManager = this,
                    Parent = this,
                    Path = item.Path,
                    Entity = firstShort,
                    ItemCode = item.Path.ItemCode,
                    DemandDate = firstShort.Date,
                    TotalDemand = entries.Where(e => e.Direction == Direction.Out).Sum(e => e.Quantity),
                    TotalSupplyQty = entries.Where(e => e.Direction == Direction.In).Sum(e => e.Quantity),
                    ShortageQty = -entries.Min(e => e.FreeQuantity),
                    Warehouse = firstShort.Reference.WhsCode,
                    DocEntry = firstShort.Reference.Header.DocEntry,
                    DocType = firstShort.Reference.Header.DocType
                };
                // The first delivery is the first In entry in the list, whether it comes before or
                // after the shortage.
                if (firstDelivery != null)
                {
                    line.FirstDeliveryQty = firstDelivery.Quantity;
                    line.FirstDeliveryDate = firstDelivery.Date;
                    // Counted in whole days and never negative: a shortage on the 10th and a
                    // delivery on the 14th give 4, and a delivery before the shortage gives 0.
                    line.FirstDeliveryDelay = Math.Max(0, (firstDelivery.Date - firstShort.Date).Days);
                }
                line.BuildDetailsLists();
                Shortages.Add(line);
            }
            // If the old selection is not in the new list, the first line is selected instead, or
            // null when the list is empty; this also redraws the graph.
            if (!Shortages.Contains(SelectedShortage))
            {
                SelectedShortage = Shortages.FirstOrDefault();
            }
        }

        /// <summary>Draws the selected item's balance: the opening balance, then each current document moving it.</summary>
        public void BuildGraph()
        {
            Graph.Clear();
            var line = SelectedShortage;
            if (line == null)
            {
                return;
            }
            // With an opening balance of 10, a document with demand 4 gives 6, and a later one
            // with supply 5 gives 11. The first point uses the first document's date, or the
            // demand date when there are no documents.
            decimal balance = line.OpeningBalanceQty;
            var first = line.ActualDocs.FirstOrDefault();
            Graph.Add(new KeyValuePair<DateTime, decimal>(first != null ? first.Date : line.DemandDate, balance));
            foreach (var doc in line.ActualDocs)
            {
                balance += doc.SupplyQuantity - doc.DemandQuantity;
                Graph.Add(new KeyValuePair<DateTime, decimal>(doc.Date, balance));
            }
        }

        private void AddOpenLines(string header, string docType, Direction direction)
        {
            // Builds the lines table name from the header name: "ORDR" gives "RDR1" and "OPOR"
            // gives "POR1".
            var lines = header.Substring(1) + "1";
            // Uses the line's ship date when set, otherwise the header's due date. Only open
            // documents, open lines and positive open quantities are read.
            var sql = "SELECT T1.\"ItemCode\", T1.\"OpenQty\", COALESCE(T1.\"ShipDate\", T0.\"DocDueDate\"), T1.\"WhsCode\", T0.\"DocEntry\", T0.\"DocNum\""
                + " FROM \"" + header + "\" T0 INNER JOIN \"" + lines + "\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\""
                + " WHERE T0.\"DocStatus\" = 'O' AND T1.\"LineStatus\" = 'O' AND T1.\"OpenQty\" > 0";
            foreach (var row in Query(sql))
            {
                ShortageItem item;
                // Lines for items not loaded as inventory items are dropped.
                if (!_items.TryGetValue(Convert.ToString(row[0]), out item))
                {
                    continue;
                }
                // docType is a label ("SalesOrders" or "PurchaseOrders") carried on the header for
                // the detail lines.
                var docHeader = new ShortageDocHeader { DocType = docType, DocEntry = Convert.ToInt32(row[4]), DocNum = Convert.ToInt32(row[5]) };
                var docLine = new ShortageDocLine { Header = docHeader, WhsCode = Convert.ToString(row[3]) };
                item.Path.Queue.Add(new MRPEntity(Convert.ToDateTime(row[2]), Convert.ToDecimal(row[1]), direction, docLine));
            }
        }

        /// <summary>
        /// Copies every row of the recordset into object arrays in column order, so that callers
        /// can index columns by position.
        /// </summary>
        private List<object[]> Query(string sql)
        {
            var result = new List<object[]>();
            SAPbobsCOM.Recordset rs = _company.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery(sql);
            while (!rs.EoF)
            {
                var row = new object[rs.Fields.Count];
                for (int i = 0; i < row.Length; i++)
                {
                    object value = rs.Fields.Item(i).Value;
                    // DBNull becomes null, so the null checks in LoadData give 0 for a missing
                    // group or stock.
                    row[i] = value is DBNull ? null : value;
                }
                result.Add(row);
                rs.MoveNext();
            }
            return result;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private class ShortageItem
        {
            public int Group;
            public decimal OnHand;
            public PathItem Path;
        }

        private class ShortageDocHeader : IDocHeader
        {
            public string DocType { get; set; }
            public int DocNum { get; set; }
            public int DocEntry { get; set; }
            /// <summary>
            /// The document is identified by its DocEntry as text.
            /// </summary>
            public string Key { get { return DocEntry.ToString(); } }
        }

        private class ShortageDocLine : IDocLine
        {
            public IDocHeader Header { get; set; }
            public string WhsCode { get; set; }
        }
    }

    /// <summary>The company the shortage view signed in to.</summary>
    internal class ShortageCompany
    {
        public string Token;
        public SAPbobsCOM.Company Company;
    }

    public class ShortageCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SLDAddress { get; set; }
    }
}
