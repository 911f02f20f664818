/*
 * Holds the state of one task being dragged, and lazily computes whether the task has freeze
 * elements and what its allowed time range is, caching each on first read.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs.Helpers
{
    internal class TaskMovingInfo
    {
        /// <summary>
        /// Task must be a TaskItem when this is first read, or the as-cast yields null and the call
        /// throws; the cached value is not refreshed if Task changes later.
        /// </summary>
        public bool HasFreezeElement
        {
            get
            {
                if (!_HasFreezeElement.HasValue)
                {
                    var loc = (Task as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem);
                    _HasFreezeElement = loc.HasFreeze();
                }
                return _HasFreezeElement.Value;
            }
        }

        private bool? _HasFreezeElement;

        public DlhSoft.Windows.Data.TimeInterval PossibleTimeRange
        {
            get
            {
                if (!_PossibleTimeRange.HasValue)
                {
                    // GetFreezeMinMax runs once per instance, under the same caching rule as
                    // HasFreezeElement.
                    _PossibleTimeRange = (Task as Data.Gantt.Tasks.TaskItem).GetFreezeMinMax();
                }
                return _PossibleTimeRange.Value;
            }
        }

        private DlhSoft.Windows.Data.TimeInterval? _PossibleTimeRange;

        public bool First { set; get; }
        public System.TimeSpan Diference { set; get; }
        public CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.IPFTaskItem Task { set; get; }
        public DlhSoft.Windows.Data.Task DlhTask { set; get; }
        public object ValueFrom { set; get; }
        public object ValueFrom2 { set; get; }
        public object ValueTo { set; get; }
        public object ValueTo2 { set; get; }
    }
}
