/*
 * Keeps nineteen caption strings and reports each change through INotifyPropertyChanged, so views
 * bound to them refresh. ChangeLanguage fills them all at once: for each property it passes a key
 * to GetTrans, which adds the prefix, looks the key up in the given dictionary and returns the
 * text, and the result goes through that property's setter. Each setter stores its backing field
 * and then calls OnPropertyChanged with the property's own name, which passes that name to any
 * subscribed handlers. The backing fields and the event are the only state shared between members.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public class MorHeaders : INotifyPropertyChanged
    {
        /// <summary>
        /// Every field starts as null, so a bound caption shows nothing until ChangeLanguage or its
        /// setter runs.
        /// </summary>
        private string _Number;
        /// <summary>
        /// This field backs the MorStatus property, and ChangeLanguage looks it up with the key
        /// "MorStatus", not "Status".
        /// </summary>
        private string _Status;
        private string _MORPriority;
        private string _RequiredDate;
        private string _ItemCode;
        private string _RevisionCode;
        private string _RoutingCode;
        private string _OriginalStartTime;
        private string _OriginalFinishTime;
        private string _StartTime;
        private string _FinishTime;
        private string _RunEffort;
        private string _SetupEffort;
        private string _QueueCompleated;
        private string _SetupCompleated;
        private string _RunCompleated;
        private string _StockCompleated;
        private string _QueueDuration;
        private string _StockDuration;

        /// <summary>
        /// Keys are looked up with the prefix "DORBEFEN_GANTTChart", so "Number" is read from
        /// "DORBEFEN_GANTTChart" + "Number". A missing entry never throws; it yields a visible text
        /// naming the full key, which points straight at the dictionary entry to add.
        /// </summary>
        public string GetTrans(Dictionary<string, string> dic,string key)        {
            var xkey = string.Format("DORBEFEN_GANTTChart{0}", key);
            // Matching uses the dictionary's own key comparer, so with a default-constructed
            // dictionary the lookup is case-sensitive and "DORBEFEN_GANTTChartnumber" would not
            // match. A null dictionary throws here.
            if (dic.ContainsKey(xkey))
            {
                return dic[xkey];
            }
            else return $"Translation with ID {xkey} not found";
        }
        /// <summary>
        /// Each key passed here is the name of the property it fills. For example, if the
        /// dictionary holds only "DORBEFEN_GANTTChartNumber" mapped to "No.", then Number becomes
        /// "No." and the other eighteen get the "not found" text.
        /// </summary>
        public void ChangeLanguage(Dictionary<string, string> dic)
        {
            // Every assignment raises its own PropertyChanged at once, so a listener that reacts
            // part way through still sees the old text in the properties not yet assigned.
            Number = GetTrans(dic,  "Number");
            MorStatus = GetTrans(dic, "MorStatus");
            MORPriority =  GetTrans(dic, "MORPriority");
            RequiredDate = GetTrans(dic,  "RequiredDate");
            ItemCode = GetTrans(dic,  "ItemCode");
            RevisionCode = GetTrans(dic,  "RevisionCode");
            RoutingCode =  GetTrans(dic,  "RoutingCode");
            StartTime =  GetTrans(dic,  "StartTime");
            FinishTime = GetTrans(dic,  "FinishTime");
            RunEffort = GetTrans(dic,  "RunEffort");
            SetupEffort =GetTrans(dic,  "SetupEffort");
            QueueCompleated =  GetTrans(dic,  "QueueCompleated");
            SetupCompleated = GetTrans(dic,  "SetupCompleated");
            RunCompleated = GetTrans(dic,  "RunCompleated");
            StockCompleated = GetTrans(dic,  "StockCompleated");
            QueueDuration = GetTrans(dic,  "QueueDuration");
            StockDuration = GetTrans(dic,  "StockDuration");
            // The two Original captions are assigned last, after the duration captions, so they
            // are the last ones a listener sees change.
            OriginalStartTime = GetTrans(dic, "OriginalStartTime");
            OriginalFinishTime = GetTrans(dic, "OriginalFinishTime");
        }

        #region Properties
        /// <summary>
        /// The setter raises the notification even when the new value equals the old one, so
        /// assigning the same text again still makes bound views refresh.
        /// </summary>
        public string Number { get
            {
                return _Number;
            } set
            {
                _Number = value;
                OnPropertyChanged("Number");
            }
        }
        /// <summary>
        /// The public name here differs from the backing field _Status, and the notification uses
        /// the public name "MorStatus", because binding matches on the property name.
        /// </summary>
        public string MorStatus
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
                OnPropertyChanged("MorStatus");
            }
        }

        public string MORPriority
        {
            get
            {
                return _MORPriority;
            }
            set
            {
                _MORPriority = value;
                OnPropertyChanged("MORPriority");
            }
        }
        public string RequiredDate
        {
            get
            {
                return _RequiredDate;
            }
            set
            {
                _RequiredDate = value;
                OnPropertyChanged("RequiredDate");
            }
        }

        public string ItemCode
        {
            get
            {
                return _ItemCode;
            }
            set
            {
                _ItemCode = value;
                OnPropertyChanged("ItemCode");
            }
        }

        public string RevisionCode
        {
            get
            {
                return _RevisionCode;
            }
            set
            {
                _RevisionCode = value;
                OnPropertyChanged("RevisionCode");
            }
        }

        public string RoutingCode
        {
            get
            {
                return _RoutingCode;
            }
            set
            {
                _RoutingCode = value;
                OnPropertyChanged("RoutingCode");
            }
        }

        public string OriginalStartTime
        {
            get
            {
                return _OriginalStartTime;
            }
            set
            {
                _OriginalStartTime = value;
                OnPropertyChanged("OriginalStartTime");
            }
        }

        public string OriginalFinishTime
        {
            get
            {
                return _OriginalFinishTime;
            }
            set
            {
                _OriginalFinishTime = value;
                OnPropertyChanged("OriginalFinishTime");
            }
        }

        public string StartTime
        {
            get
            {
                return _StartTime;
            }
            set
            {
                _StartTime = value;
                OnPropertyChanged("StartTime");
            }
        }

        public string FinishTime
        {
            get
            {
                return _FinishTime;
            }
            set
            {
                _FinishTime = value;
                OnPropertyChanged("FinishTime");
            }
        }

        public string RunEffort
        {
            get
            {
                return _RunEffort;
            }
            set
            {
                _RunEffort = value;
                OnPropertyChanged("RunEffort");
            }
        }

        public string SetupEffort
        {
            get
            {
                return _SetupEffort;
            }
            set
            {
                _SetupEffort = value;
                OnPropertyChanged("SetupEffort");
            }
        }
        /// <summary>
        /// "QueueCompleated" is spelled this way in the property name, the notification string and
        /// the translation key alike, so renaming any one of them breaks binding or lookup unless
        /// all are changed together.
        /// </summary>
        public string QueueCompleated
        {
            get
            {
                return _QueueCompleated;
            }
            set
            {
                _QueueCompleated = value;
                OnPropertyChanged("QueueCompleated");
            }
        }

        public string SetupCompleated
        {
            get
            {
                return _SetupCompleated;
            }
            set
            {
                _SetupCompleated = value;
                OnPropertyChanged("SetupCompleated");
            }
        }

        public string RunCompleated
        {
            get
            {
                return _RunCompleated;
            }
            set
            {
                _RunCompleated = value;
                OnPropertyChanged("RunCompleated");
            }
        }

        public string StockCompleated
        {
            get
            {
                return _StockCompleated;
            }
            set
            {
                _StockCompleated = value;
                OnPropertyChanged("StockCompleated");
            }
        }

        public string QueueDuration
        {
            get
            {
                return _QueueDuration;
            }
            set
            {
                _QueueDuration = value;
                OnPropertyChanged("QueueDuration");
            }
        }

        public string StockDuration
        {
            get
            {
                return _StockDuration;
            }
            set
            {
                _StockDuration = value;
                OnPropertyChanged("StockDuration");
            }
        }
        #endregion

        /// <summary>
        /// A null value means nobody is subscribed; OnPropertyChanged checks for this before
        /// raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This method is public, so outside code can raise a notification for any name, including
        /// one that matches no property here.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
