/*
 * Represents one resource allocation of a manufacturing order operation, exchanged as XML and also
 * used directly as a scheduler task through IResourceTask. Durations are kept as TimeSpan
 * properties hidden from the serializer and written through string twins in ISO 8601 duration
 * form, while many interface members are aliases that read and write the same underlying fields.
 * Cloning round-trips the object through XmlSerializer, so only serialized members survive and the
 * parent link is restored by hand. Changeallocation moves state from one allocation to a
 * replacement and swaps them in the parent operation's child list.
 */
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.Scheduling.Informations;
using CylaLia.ProcessForce.Scheduling.Settings;
using CylaLia.ProcessForce.Scheduling.Task;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [Serializable]
    public class ManufacturingOrderResources : IResourceTask
    {
        private bool _newResouurce = false;

        /// <summary>
        /// Backing list for AdditionalTaskData; it is null until assigned by a caller or the
        /// deserializer.
        /// </summary>
        private System.Collections.Generic.List<AdditionalTaskDataElem> _AdditionalTaskData;

        public string GUID { get; set; }
        public string BOMCode { get; set; }
        public int BOMRscLineNum { get; set; }
        public int MachineLineNum { get; set; }
        public string Remarks { get; set; }
        public string RelatedToolsGroup { get; set; }
        public int OperationID { get; set; }
        public string ResourceCode { get; set; }
        public string ResourceName { get; set; }
        public bool Created { get; set; }
        public bool HistoricalData { get; set; }
        public bool NewResource { get { return _newResouurce; } set { _newResouurce = value; } }
        public int BaseRscLineNum { get; set; }
        public int LineNum { get; set; }
        public string OriginalResourceCode { get; set; }
        public double ResourceQuantity { get; set; }
        /// <summary>
        /// Hidden from the serializer; XmlSetupTime below carries this value in the XML.
        /// </summary>
        [XmlIgnore]
        public TimeSpan SetupTime { get; set; }

        /// <summary>
        /// Written as the SetupTime element through XmlConvert, e.g. 90 minutes becomes "PT1H30M";
        /// on read the string is parsed back into SetupTime. If the element is absent the setter
        /// never runs and SetupTime stays TimeSpan.Zero.
        /// </summary>
        [XmlElement("SetupTime", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlSetupTime
        {
            get
            {
                return XmlConvert.ToString(SetupTime);
            }
            set
            {
                SetupTime = XmlConvert.ToTimeSpan(value);
            }
        }

        [XmlIgnore]
        public TimeSpan StockCompleated { get; set; }

        /// <summary>
        /// Unlike setup time, the completed amounts and the planned run, stock and queue times are
        /// written as XML attributes rather than elements, each through the same XmlConvert
        /// duration conversion.
        /// </summary>
        [XmlAttribute("StockCompleated", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlStockCompleated
        {
            get
            {
                return XmlConvert.ToString(StockCompleated);
            }
            set
            {
                StockCompleated = XmlConvert.ToTimeSpan(value);
            }
        }

        [XmlIgnore]
        public TimeSpan SetupComleated { get; set; }

        [XmlAttribute("SetupComleated", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlSetupComleated
        {
            get
            {
                return XmlConvert.ToString(SetupComleated);
            }
            set
            {
                SetupComleated = XmlConvert.ToTimeSpan(value);
            }
        }

        [XmlIgnore]
        public TimeSpan RunCompleated { get; set; }

        [XmlAttribute("RunCompleated", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlRunCompleated
        {
            get
            {
                return XmlConvert.ToString(RunCompleated);
            }
            set
            {
                RunCompleated = XmlConvert.ToTimeSpan(value);
            }
        }

        [XmlIgnore]
        public TimeSpan QueueCompleated { get; set; }

        [XmlAttribute("QueueCompleated", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlQueueCompleated
        {
            get
            {
                return XmlConvert.ToString(QueueCompleated);
            }
            set
            {
                QueueCompleated = XmlConvert.ToTimeSpan(value);
            }
        }

        [XmlIgnore]
        public TimeSpan RunTime { get; set; }

        [XmlAttribute("RunTime", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlRunTime
        {
            get
            {
                return XmlConvert.ToString(RunTime);
            }
            set
            {
                RunTime = XmlConvert.ToTimeSpan(value);
            }
        }


        [XmlIgnore]
        public TimeSpan StockTime { get; set; }


        [XmlAttribute("StockTime", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlStockTime
        {
            get
            {
                return XmlConvert.ToString(StockTime);
            }
            set
            {
                StockTime = XmlConvert.ToTimeSpan(value);
            }
        }

        [XmlIgnore]
        public TimeSpan QueueTime { get; set; }

        [XmlAttribute("QueueTime", DataType = "duration"), DefaultValue("PT0M")]
        public string XmlQueueTime
        {
            get
            {
                return XmlConvert.ToString(QueueTime);
            }
            set
            {
                QueueTime = XmlConvert.ToTimeSpan(value);
            }
        }

        /// <summary>
        /// SetupValue, RunValue, StockValue and QueueValue back the double SetupTime, RunTime,
        /// StockTime and QueueTime members of ITaskSettings further down; they are stored apart
        /// from the TimeSpan properties of the same names.
        /// </summary>
        public bool HasCycles { get; set; }
        public double CycleCapacity { get; set; }
        public double SetupValue { get; set; }
        public double RunValue { get; set; }
        public double StockValue { get; set; }
        public double QueueValue { get; set; }
        public DateTime SetupStartTime { get; set; }
        public DateTime SetupEndTime { get; set; }
        public RateType SetupRateType { get; set; }
        public DateTime RunStartTime { get; set; }
        public DateTime RunEndTime { get; set; }
        public RateType RunRateType { get; set; }
        /// <summary>
        /// Starts true and is not written to XML, so a clone or deserialized copy comes back true
        /// whatever the source held.
        /// </summary>
        [XmlIgnore]
        public bool ValidalternatoiveResource { get; set; } = true;
        public DateTime StockStartTime { get; set; }
        public DateTime StockEndTime { get; set; }
        /// <summary>
        /// Stock and queue rate types start at FixedMinutes, while setup and run rate types start
        /// at the enum's default value.
        /// </summary>
        public RateType StockRateType { get; set; } = RateType.FixedMinutes;
        public DateTime QueueStartTime { get; set; }
        public DateTime QueueEndTime { get; set; }
        public RateType QueueRateType { get; set; } = RateType.FixedMinutes;
        public ResourceType RscType { get; set; }
        public DateTime OriginalStartDateTime { get; set; }
        public String RelatedTooool { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _machineCode = string.Empty;
        public string MachineCode { get { return _machineCode; } set { _machineCode = value; } }

        /// <summary>
        /// New allocations start in the Planned status.
        /// </summary>
        public TaskStatus Status { get; set; } = TaskStatus.Planned;

        public System.Collections.Generic.List<AdditionalTaskDataElem> AdditionalTaskData
        {
            get
            {
                return _AdditionalTaskData;
            }
            set
            {
                _AdditionalTaskData = value;
            }
        }
        /// <summary>
        /// Hands scheduling state from one allocation to its replacement: status, created flag, the
        /// eight info values, quantity, warning and parent are copied, then 'from' is removed from
        /// the parent operation's Childs and 'to' is added. Requires from.Parent to be a
        /// ManufacturingOrderOperation, since the cast result is used without a check.
        /// </summary>
        public static void Changeallocation(ManufacturingOrderResources from, ManufacturingOrderResources to)
        {
            to.Status = from.Status;
            // Only Splited carries over; every other source state, including Planned-era states,
            // becomes Active on the target.
            if (from.TaskState != TaskState.Splited) to.TaskState = TaskState.Active; //if some split allocatin will not exist so change them to Active
            else to.TaskState = from.TaskState;
            to.Created = from.Created;
            to.Info1 = from.Info1;
            to.Info2 = from.Info2;
            to.Info3 = from.Info3;
            to.Info4 = from.Info4;
            to.Info5 = from.Info5;
            to.Info6 = from.Info6;
            to.Info7 = from.Info7;
            to.Info8 = from.Info8;
            // Quantity is an alias of ResourceQuantity, so this copies the resource quantity.
            to.Quantity = from.Quantity;
            to.Warning = from.Warning;
            to.Parent = from.Parent;
            ManufacturingOrderOperation parent = from.Parent as ManufacturingOrderOperation;
            parent.Childs.Remove(from);
            parent.Childs.Add(to);
        }

        public Guid Hash { get; set; }
        public int NumberOfResources { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public string Info4 { get; set; }
        public string Info5 { get; set; }
        public string Info6 { get; set; }
        public string Info7 { get; set; }
        public string Info8 { get; set; }
        public bool Active { get; set; }
        [XmlIgnore]
        public double Quantity { get { return ResourceQuantity; } set { ResourceQuantity = value; } }
        public double ReceiptedQuantity { get; set; }
        public bool IsLoaded { get; set; }
        /// <summary>
        /// Deep copies through an in-memory XML round trip: serialize, rewind, read back. TimeSpans
        /// survive through their string twins, but XmlIgnore members with their own storage, such
        /// as Parent, Information, ChangeOverStart and the Duration TimeSpans, come back at their
        /// defaults.
        /// </summary>
        public static ManufacturingOrderResources Clone(ManufacturingOrderResources source)
        {
            XmlSerializer xs = new XmlSerializer(typeof(ManufacturingOrderResources));
            Stream st = new MemoryStream();
            using (st)
            {
                xs.Serialize(st, source);
                // Rewinding is needed; without it Deserialize would start reading at the end of
                // the data just written.
                st.Seek(0, System.IO.SeekOrigin.Begin);
                return (ManufacturingOrderResources)xs.Deserialize(st);
            }
        }
        /// <summary>
        /// Instance clone for interface callers; it restores Parent, which the XML copy drops, so
        /// the clone points at the same parent object without being placed in its child list.
        /// </summary>
        public object Clone()
        {
            ManufacturingOrderResources clone = ManufacturingOrderResources.Clone(this);
            clone.Parent = this.Parent;
            return clone;
        }
        /// <summary>
        /// Wraps this allocation in a new BaseTimes on each call.
        /// </summary>
        public ITimes GetInfoClass()
        {
            return new BaseTimes(this);
        }

        /// <summary>
        /// Copies this allocation's times into the target through BaseTimes.CopyBaseTimes; 'to' is
        /// passed by ref there, but any replacement object it assigns stays local and is not seen
        /// by the caller of CopyTo.
        /// </summary>
        public void CopyTo(ITimesBase to)
        {
            BaseTimes.CopyBaseTimes(this, ref to);
        }
        public bool Freeze { get; set; }
        public string OperationCode { get; set; }

        public string Warning { get; set; }
        [XmlIgnore]
        public ITaskInformations Information { get; set; }
        public int DocEntry { get; set; }
        public int DocNumber { get; set; }
        public DateTime Start { get; set; }
        public DateTime Finish { get; set; }
        [XmlIgnore]
        public IBaseTask Parent { get; set; }
        /// <summary>
        /// Through ITaskSettings these times are doubles backed by the Value fields, while on the
        /// class itself RunTime and the others are TimeSpans; writing one does not change the
        /// other.
        /// </summary>
        [XmlIgnore]
        double ITaskSettings.RunTime { get { return RunValue; } set { RunValue = value; } }
        [XmlIgnore]
        double ITaskSettings.SetupTime { get { return SetupValue; } set { SetupValue = value; } }
        [XmlIgnore]
        double ITaskSettings.StockTime { get { return StockValue; } set { StockValue = value; } }
        [XmlIgnore]
        double ITaskSettings.QueueTime { get { return QueueValue; } set { QueueValue = value; } }
        /// <summary>
        /// Read-only view of Quantity, and therefore of ResourceQuantity.
        /// </summary>
        [XmlIgnore]
        public double OperationQuantity { get { return Quantity; } }
        [XmlIgnore]
        public RateType RunRate { get { return RunRateType; } set { RunRateType = value; } }
        [XmlIgnore]
        public RateType StockRate { get { return StockRateType; } set { StockRateType = value; } }
        [XmlIgnore]
        public RateType QueueRate { get { return QueueRateType; } set { QueueRateType = value; } }
        [XmlIgnore]
        public RateType SetupRate { get { return SetupRateType; } set { SetupRateType = value; } }
        /// <summary>
        /// NrOfResources and AlreadyWorkedQuantity are XML-ignored aliases of NumberOfResources and
        /// ReceiptedQuantity, so each value is written once.
        /// </summary>
        [XmlIgnore]
        public int NrOfResources { get { return NumberOfResources; } set { NumberOfResources = value; } }
        [XmlIgnore]
        public double AlreadyWorkedQuantity { get { return ReceiptedQuantity; } set { ReceiptedQuantity = value; } }
        public TaskState TaskState { get; set; }
        public Guid ID { get; set; }
        public Guid MachineID { get; set; }
        /// <summary>
        /// These start and end aliases share storage with the StartTime and EndTime properties,
        /// which are the ones serialized; ChangeOverStart and ChangeOverEnd have their own storage
        /// and are not written to XML.
        /// </summary>
        [XmlIgnore]
        public DateTime QueueStart { get { return QueueStartTime; } set { QueueStartTime = value; } }
        [XmlIgnore]
        public DateTime QueueEnd { get { return QueueEndTime; } set { QueueEndTime = value; } }
        [XmlIgnore]
        public DateTime ChangeOverStart { get; set; }
        [XmlIgnore]
        public DateTime ChangeOverEnd { get; set; }
        [XmlIgnore]
        public DateTime SetupStart { get { return SetupStartTime; } set { SetupStartTime = value; } }
        [XmlIgnore]
        public DateTime SetupEnd { get { return SetupEndTime; } set { SetupEndTime = value; } }
        [XmlIgnore]
        public DateTime RunStart { get { return RunStartTime; } set { RunStartTime = value; } }
        [XmlIgnore]
        public DateTime RunEnd { get { return RunEndTime; } set { RunEndTime = value; } }
        [XmlIgnore]
        public DateTime StockStart { get { return StockStartTime; } set { StockStartTime = value; } }
        [XmlIgnore]
        public DateTime StockEnd { get { return StockEndTime; } set { StockEndTime = value; } }


        /// <summary>
        /// The Duration TimeSpans are not serialized and are not derived from the start and end
        /// times; they hold whatever is assigned and reset on Clone.
        /// </summary>
        [XmlIgnore]
        public TimeSpan QueueDuration { get; set; }
        [XmlIgnore]
        public TimeSpan ChangeOverDuration { get; set; }
        [XmlIgnore]
        public TimeSpan SetupDuration { get; set; }
        [XmlIgnore]
        public TimeSpan RunDuration { get; set; }
        [XmlIgnore]
        public TimeSpan StockDuration { get; set; }
        /// <summary>
        /// Effort aliases map to the serialized TimeSpans, so setting RunEffort to 2 hours makes
        /// RunTime 2 hours and XmlRunTime "PT2H"; ChangeOverEffort has its own unserialized
        /// storage.
        /// </summary>
        [XmlIgnore]
        public TimeSpan RunEffort { get { return RunTime; } set { RunTime = value; } }
        [XmlIgnore]
        public TimeSpan SetupEffort { get { return SetupTime; } set { SetupTime = value; } }
        [XmlIgnore]
        public TimeSpan ChangeOverEffort { get; set; }
        [XmlIgnore]
        public TimeSpan StockEffort { get { return StockTime; } set { StockTime = value; } }
        [XmlIgnore]
        public TimeSpan QueueEffort { get { return QueueTime; } set { QueueTime = value; } }
        /// <summary>
        /// Alias of BaseRscLineNum without XmlIgnore, so the base line number is written under both
        /// names.
        /// </summary>
        public int BaseResourceLine { get { return BaseRscLineNum; } set { BaseRscLineNum = value; } }
        /// <summary>
        /// Drops the Information reference and returns true, or false if that assignment throws.
        /// </summary>
        public bool Clean(bool recurrentlyAll = false)
        {
            try
            {
                Information = null;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
