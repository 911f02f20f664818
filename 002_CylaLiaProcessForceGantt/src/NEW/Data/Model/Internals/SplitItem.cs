/*
 * Holds one split of a task's quantity, with its run, queue, setup and stock times, as a bindable
 * model. Every property setter except IsNewItem's raises PropertyChanged. The constructor
 * subscribes the item's own handler to that event, so changes to the quantity or the run and cycle
 * settings are copied into the linked Task, or into its related tools, once Ready is true.
 * Validate adds the four phase durations through TaskItem.ComputeTimeSpan and records the outcome
 * in ValidationStatus.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals
{
    public class SplitItem : INotifyPropertyChanged
    {
        /// <summary>
        /// When true, CurrentValue is capped at MaxValue. When false, any value is stored as given.
        /// </summary>
        public bool Change = false;
        /// <summary>
        /// Gate for UpdateTask. Until this is true, property changes are not copied to Task.
        /// Setting it does not push the current values by itself; only a later change does.
        /// </summary>
        public bool Ready = false;
        /// <summary>
        /// Copies the handler to a local first, so the null check and the call use the same
        /// delegate.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Subscribing here makes every notified change pass through SplitItem_PropertyChanged
        /// before or alongside outside listeners.
        /// </summary>
        public SplitItem()
        {
            PropertyChanged += SplitItem_PropertyChanged;
        }
        private double _Indentation = 1;

        private int _NumberOfResources;

        public int NumberOfResources
        {
            get { return _NumberOfResources; }
            set
            {
                // Zero or negative counts are stored as 1. For example, 0 or -3 both give 1, so
                // the value passed to ComputeTimeSpan is at least 1.
                if (value <= 0)
                {

                    _NumberOfResources = 1;
                    OnPropertyChanged("NumberOfResources");
                }
                else
                {
                    _NumberOfResources = value;
                    OnPropertyChanged("NumberOfResources");
                }
            }
        }
        /// <summary>
        /// Resets the status to Ok, then may lower it. A run duration under one minute gives
        /// Warning. A total under one minute while RunTime is above zero gives Error and returns
        /// false, replacing any Warning.
        /// </summary>
        public bool Validate()
        {
            ValidationStatus = ValidationStatus.Ok;
            // Items taken from a BOM skip the timing checks and stay Ok.
            if (this.IsFromBOM == true)
            {

                return true;
            }
            // The run span is kept on its own because the Warning test looks only at it. The Error
            // test looks at the sum of all four phases.
            var ts1 = TaskItem.ComputeTimeSpan(this.RunRate, this.RunTime, this.CurrentValue, this.HasCycles, this.CycleCapacity, this.NumberOfResources);
            var ts = ts1 +
                       TaskItem.ComputeTimeSpan(QueRate, QueTime, this.CurrentValue, this.HasCycles, this.CycleCapacity, this.NumberOfResources) +
                       TaskItem.ComputeTimeSpan(SetupRate, SetupTime, this.CurrentValue, this.HasCycles, this.CycleCapacity, this.NumberOfResources) +
                       TaskItem.ComputeTimeSpan(StockRate, StockTime, this.CurrentValue, this.HasCycles, this.CycleCapacity, this.NumberOfResources);
            if (ts1.TotalMinutes < 1)
            {
                ValidationStatus = ValidationStatus.Warning;
            }
            // Example: RunTime 0.5 with the other phases empty, if this yields 30 seconds, sets
            // Error. If RunTime is 0, the same short total returns true, with at most a Warning.
            if (ts.TotalMinutes < 1 && ts.TotalHours < 1 && ts.TotalDays < 1 && this.RunTime > 0)
            {
                ValidationStatus = ValidationStatus.Error;
                return false;
            }
            return true;
        }

        public ValidationStatus ValidationStatus { get; set; }

        private double _QueTime;

        public double QueTime
        {
            get { return _QueTime; }
            set { _QueTime = value; OnPropertyChanged("QueTime"); }
        }
        private RateType _QueRate;

        public RateType QueRate
        {
            get { return _QueRate; }
            set { _QueRate = value; OnPropertyChanged("QueRate"); }
        }
        private double _SetupTime;

        public double SetupTime
        {
            get { return _SetupTime; }
            set { _SetupTime = value; OnPropertyChanged("SetupTime"); }
        }
        private RateType _SetupRate;

        public RateType SetupRate
        {
            get { return _SetupRate; }
            set { _SetupRate = value; OnPropertyChanged("SetupRate"); }
        }
        private double _StockTime;

        public double StockTime
        {
            get { return _StockTime; }
            set { _StockTime = value; OnPropertyChanged("StockTime"); }
        }
        private RateType _StockRate;

        public RateType StockRate
        {
            get { return _StockRate; }
            set { _StockRate = value; OnPropertyChanged("StockRate"); }
        }
        private double _RunTime;

        public double RunTime
        {

            get { return _RunTime; }
            set { _RunTime = value; OnPropertyChanged("RunTime"); }
        }
        private RateType _RunRate;

        public RateType RunRate
        {
            get { return _RunRate; }
            set { _RunRate = value; OnPropertyChanged("RunRate"); }
        }

        private bool _HasCycles;

        public bool HasCycles
        {
            get { return _HasCycles; }
            set { _HasCycles = value; OnPropertyChanged("HasCycles"); }
        }

        private double _CycCapacity;

        public double CycleCapacity
        {
            get { return _CycCapacity; }
            set { _CycCapacity = value; OnPropertyChanged("CycleCapacity"); }
        }


        /// <summary>
        /// Starts at 1 through the field initializer.
        /// </summary>
        public double Indentation
        {
            get { return _Indentation; }
            set { _Indentation = value; OnPropertyChanged("Indentation"); }
        }

        private bool _newItem;

        /// <summary>
        /// Unlike the other setters, this one raises no change notification.
        /// </summary>
        public bool IsNewItem
        {
            get { return _newItem; }
            set { _newItem = value; }
        }

        private bool _isFromBOM;

        public bool IsFromBOM
        {
            get { return _isFromBOM; }
            set { _isFromBOM = value; OnPropertyChanged("IsFromBOM"); }
        }

        private bool _isDeleted;

        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; OnPropertyChanged("IsDeleted"); }
        }


        private double _originalValue;

        public double OrgValue
        {
            set { _originalValue = value; OnPropertyChanged("OrgValue"); }
            get { return _originalValue; }
        }



        private IPFTaskItem _Task;

        /// <summary>
        /// Changing Task does not trigger UpdateTask. The new task receives values only on the next
        /// change to a watched property.
        /// </summary>
        public IPFTaskItem Task
        {
            get { return _Task; }
            set { _Task = value; OnPropertyChanged("Task"); }
        }
        #region variables

        #region ResourceCode
        private string _ResourceCode;

        public string ResourceCode
        {
            get { return _ResourceCode; }
            set { _ResourceCode = value; OnPropertyChanged("ResourceCode"); }
        }
        #endregion

        #region MaxValue
        private double _MaxValue;

        public double MaxValue
        {
            get { return _MaxValue; }
            set { _MaxValue = value; OnPropertyChanged("MaxValue"); }
        }
        #endregion

        #region CurrentValue
        private double _CurrentValue;

        /// <summary>
        /// Example with Change true and MaxValue 10: setting 12 stores 10, and setting 7 stores 7.
        /// The notification is raised in every case, even when the value was capped.
        /// </summary>
        public double CurrentValue
        {
            get { return _CurrentValue; }
            set
            {
                if (this.Change)
                {

                    if (value >= MaxValue)
                        _CurrentValue = MaxValue;
                    else
                        _CurrentValue = value;
                }
                else
                    _CurrentValue = value;
                OnPropertyChanged("CurrentValue");
            }
        }
        #endregion
        #region... Update Task

        /// <summary>
        /// Does nothing unless Ready. When Task has a RelatedTools list, every tool receives the
        /// quantity and run and cycle settings, and Task itself is left unchanged. Otherwise Task
        /// receives them. Note that RunTime is written to RunValue and CycleCapacity to CycleCap.
        /// </summary>
        private void UpdateTask()
        {
            if (this.Ready)
            {
                if (this.Task.RelatedTools != null)

                {
                    foreach (IPFTaskItem tool in this.Task.RelatedTools)
                    {

                        tool.QuantityPerResource = this.CurrentValue;
                        (tool as TaskItem).HasCycles = this.HasCycles;
                        (tool as TaskItem).NumberOfResources = this.NumberOfResources;
                        (tool as TaskItem).RunRate = this.RunRate;
                        (tool as TaskItem).RunValue = this.RunTime;
                        (tool as TaskItem).CycleCap = this.CycleCapacity;
                    }
                }
                else
                {
                    this.Task.QuantityPerResource = this.CurrentValue;
                    (Task as TaskItem).HasCycles = this.HasCycles;
                    (Task as TaskItem).NumberOfResources = this.NumberOfResources;
                    (Task as TaskItem).RunRate = this.RunRate;
                    (Task as TaskItem).RunValue = this.RunTime;
                    (Task as TaskItem).CycleCap = this.CycleCapacity;
                }
            }
        }
        private void SplitItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Only CurrentValue, NumberOfResources, RunTime, RunRate, HasCycles and CycleCapacity
            // cause a push. Queue, setup and stock settings, MaxValue and all other properties are
            // ignored here.
            switch (e.PropertyName)
            {
                case "CurrentValue":

                    UpdateTask();
                    break;
                case "NumberOfResources":
                case "RunTime":
                case "RunRate":
                case "HasCycles":
                case"CycleCapacity":
                    UpdateTask();
                    break;
                default:
                    break;
            }
        }

        #endregion


        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
