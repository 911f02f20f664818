/*
 * Computes busy time for one resource or a group of resources and searches forward or backward
 * from a date for a gap long enough for a given effort. Busy intervals come from each resource's
 * task assignments, filtered by status and by three exclusion lists, plus the temporary
 * assignments held on the resource items. The overloads that take a Schedule set
 * InternalCalculation so their repeated gap searches share one cached collection, which is dropped
 * in their finally blocks. The group constructor copies the exclusion lists of per-resource
 * calendars from an OverloadManager at that moment, so later changes to those calendars are not
 * seen by the group calendar.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DlhSoft.Windows.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using TaskStatus = CylaLia.ProcessForce.Scheduling.Task.TaskStatus;
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources
{
    using Entity = DlhSoft.Windows.Data.Entity;

    internal class OverloadCallendar
    {
        /// <summary>
        /// Cached busy intervals, built on the first gap search while InternalCalculation is true;
        /// the setter and ClearTemporaryAssignments reset it to null.
        /// </summary>
        private TimeIntervalCollection InternalCollection;
        private bool _InternalCalculation = false;
        public bool MultiCallendar { get; private set; }
        /// <summary>
        /// Tasks in these statuses count as busy even when their order or task is on an exclusion
        /// list; the array is static and shared by every calendar.
        /// </summary>
        public static TaskStatus[] AlwaysAvailbleStatuses = new TaskStatus[] { TaskStatus.Confirmed, TaskStatus.ReleasedForPlanning, TaskStatus.NotStarted, TaskStatus.PlannedForMES, TaskStatus.ReadyForWarehouse, TaskStatus.NotCompleted };
        /// <summary>
        /// Single-resource form: MultiCallendar is false, so only Resource and PFResource are read
        /// and Resources stays null.
        /// </summary>
        public OverloadCallendar(DlhSoft.Windows.Data.Resource rsc)
        {
            MultiCallendar = false;
            Resource = rsc;
            ExcludedList = new List<string>();
            ExcludedTasks = new List<DlhSoft.Windows.Data.Task>();
            ExcludedPFTasks = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem>();

        }
        /// <summary>
        /// Group form: busy time is the union of all given resources, and exclusions are gathered
        /// from each resource's own calendar.
        /// </summary>
        public OverloadCallendar(IEnumerable<DlhSoft.Windows.Data.Resource> rsc, OverloadManager manager)
        {
            MultiCallendar = true;
            Resources = rsc;
            ExcludedList = new List<string>();
            ExcludedTasks = new List<DlhSoft.Windows.Data.Task>();
            ExcludedPFTasks = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem>();
            PrepareMultiSchedule(manager);
        }
        /// <summary>
        /// Looks up or creates the manager's calendar for each resource code, which throws when a
        /// code has no resource; entries shared by several calendars are added more than once,
        /// which the Contains checks tolerate.
        /// </summary>
        private void PrepareMultiSchedule(OverloadManager manager)
        {
            foreach (var item in this.PFResources)
            {
                var callendar = manager.GetOverloadCallendar(item.ResourceCode);
                this.ExcludedList.AddRange(callendar.ExcludedList);
                this.ExcludedTasks.AddRange(callendar.ExcludedTasks);
                this.ExcludedPFTasks.AddRange(callendar.ExcludedPFTasks);
            }
        }
        public CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource PFResource
        {
            get
            {
                return this.Resource.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;
            }
        }
        public IEnumerable<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource> PFResources
        {
            get
            {
                // Lazily projected, so it reflects the current Resources on each enumeration; an
                // Item of another type yields null.
                return this.Resources.Select(p => p.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource);
            }
        }
        public string ResoruceCode
        {
            get { return PFResource.ResourceCode; }
        }
        private bool InternalCalculation
        {
            get
            {
                return _InternalCalculation;
            }
            set
            {
                // Turning the flag off discards the cache so the next search reads live
                // assignments again.
                if (value == false)
                {
                    this.InternalCollection = null;
                }
                _InternalCalculation = value;
            }
        }
        /// <summary>
        /// Temporary intervals live on the resource items, not in this calendar, and appear in
        /// later GetAssignemtns results; a cache built earlier in the same calculation does not
        /// pick them up.
        /// </summary>
        public void AddTemporaryAssignment(TimeInterval interval)
        {
            if (this.MultiCallendar == false)
            {
                PFResource.AddTemporaryAssignment(interval);
            }
            else
            {
                foreach (var pfresource in PFResources)
                {

                    pfresource.AddTemporaryAssignment(interval);
                }
            }
        }
        public void ClearTemporaryAssignments()
        {
            if (MultiCallendar)
            {
                foreach (var item in PFResources)
                {
                    item.ClearTemporaryAssignedItems();
                }
            }
            else
                PFResource.ClearTemporaryAssignedItems();
            // The cache may hold the cleared temporary intervals, so it is dropped too.
            this.InternalCollection = null;
        }


        public DlhSoft.Windows.Data.Resource Resource { get; set; }
        public IEnumerable<DlhSoft.Windows.Data.Resource> Resources { get; set; }
        public List<string> ExcludedList { get; set; }
        public List<DlhSoft.Windows.Data.Task> ExcludedTasks { get; set; }
        public List<TaskItem> ExcludedPFTasks { get; set; }
        public TimeIntervalCollection GetAssignemtns()
        {
            if (this.MultiCallendar)
                return GetMultiAssignemtns();
            return GetSingleAssignemtns();

        }
        /// <summary>
        /// An infinite resource is never busy. Closed and Canceled tasks are ignored. Maintenance
        /// orders, AlwaysAvailbleStatuses, frozen tasks and tasks with LockWholeMO are always busy.
        /// Any other task is busy unless its MO document number, its DlhSoft task or its TaskItem
        /// is excluded. Example: a Released task whose MO number is in ExcludedList adds no
        /// interval, but a frozen task on the same MO still does.
        /// </summary>
        public TimeIntervalCollection GetSingleAssignemtns()
        {

            if ((this.Resource.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource).InfiniteResource)
                return new TimeIntervalCollection();
            TimeIntervalCollection collection = new TimeIntervalCollection();
            foreach (var resource_assignment in this.Resource.Assignments)
            {
             
                var dhltask = resource_assignment.ParentTask;
                var task = dhltask.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem;
                string ponumber = task.ManufacturingOrderDocNumber;
                if ((task.ExchangeData as ManufacturingOrderResources).Status == TaskStatus.Closed ||
                    (task.ExchangeData as ManufacturingOrderResources).Status == TaskStatus.Canceled)
                    continue;
                if (task.Type == Tasks.TaskType.MaintenanceOrder ||
                        AlwaysAvailbleStatuses.Contains((task.ExchangeData as ManufacturingOrderResources).Status)
                        || task.Freeze || task.LockWholeMO)

                    collection.Add(new TimeInterval(resource_assignment.ParentTask.Start, resource_assignment.ParentTask.Finish));
                else
                if (!this.ExcludedList.Contains(ponumber) && !ExcludedTasks.Contains(dhltask) && !ExcludedPFTasks.Contains(task))
                    collection.Add(new TimeInterval(resource_assignment.ParentTask.Start, resource_assignment.ParentTask.Finish));

            }
            // Temporary intervals are added without any status or exclusion filtering.
            collection.AddRange((this.PFResource).TemporaryAssignedItems);
            return collection;
        }
        /// <summary>
        /// Renders a "Count N" line followed by one " start - finish" line per interval.
        /// </summary>
        private string SerializeCollection(TimeIntervalCollection col)
        {
            StringBuilder sb=new StringBuilder();
            sb.AppendLine($"Count {col.Count}");
            foreach (var item in col)
            {
                sb.AppendLine($" {item.Start} - {item.Finish}");
            }
            return sb.ToString();
        }
        /// <summary>
        /// Applies the same rules as the single form to each resource and merges all intervals into
        /// one collection; infinite resources are skipped one by one rather than emptying the
        /// result.
        /// </summary>
        public TimeIntervalCollection GetMultiAssignemtns()
        {
            TimeIntervalCollection collection = new TimeIntervalCollection();
           
            foreach (var realResource in this.Resources)
            {
                if ((realResource.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource).InfiniteResource)
                    continue;
                foreach (var resource_assignment in realResource.Assignments)
                {
                 
                    var dhltask = resource_assignment.ParentTask;
                    var task = dhltask.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem;
                    string ponumber = task.ManufacturingOrderDocNumber;
                    if ((task.ExchangeData as ManufacturingOrderResources).Status == TaskStatus.Closed ||
                        (task.ExchangeData as ManufacturingOrderResources).Status == TaskStatus.Canceled)
                        continue;
                    // Unlike the single form, there is no MaintenanceOrder check here, so a
                    // maintenance task in another status goes through the exclusion check.
                    if ( AlwaysAvailbleStatuses.Contains((task.ExchangeData as ManufacturingOrderResources).Status)
                            || task.Freeze || task.LockWholeMO)

                        collection.Add(new TimeInterval(resource_assignment.ParentTask.Start, resource_assignment.ParentTask.Finish));
                    else
                    if (!this.ExcludedList.Contains(ponumber) && !ExcludedTasks.Contains(dhltask) && !ExcludedPFTasks.Contains(task))
                        collection.Add(new TimeInterval(resource_assignment.ParentTask.Start, resource_assignment.ParentTask.Finish));

                }

                var currResource = realResource.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;
                
                collection.AddRange((currResource).TemporaryAssignedItems);
                
            }
            return collection;
        }
        /// <summary>
        /// Forward search: a date inside a busy interval (Start &lt;= date &lt; Finish) jumps to
        /// that interval's Finish; otherwise the gap runs to the earliest later Start and is
        /// returned if at least effort long, else the date jumps past that interval. Example: busy
        /// 8-10 and 11-15, date 9, effort 2h: 9 moves to 10, gap 10-11 is too short so date becomes
        /// 15, and with nothing later the result is 15 to DateTime.MaxValue.
        /// </summary>
        public TimeInterval GetFreeIntervalFromDate(DateTime date, TimeSpan effort)
        {
            if (this.InternalCollection == null && this.InternalCalculation)
            {
                this.InternalCollection = GetAssignemtns();
            }
            var assignments = this.InternalCalculation ? this.InternalCollection : GetAssignemtns();
            while (true)
            {

                // The containing interval picked may not be the longest one, but the loop repeats
                // until the date is clear of every overlapping interval.
                if (assignments.Any(p => p.Start <= date && p.Finish > date))
                {
                    var x = assignments.First(p => p.Start <= date && p.Finish > date);
                    date = x.Finish;

                    continue;
                }
                if (assignments.Any(p => p.Start > date))
                {
                    var nextInterval = assignments.Ascending.First(p => p.Start > date);
                    var freeinterval = new TimeInterval(date, nextInterval.Start);
                    if (freeinterval.Duration >= effort)
                        return freeinterval;
                    date = nextInterval.Finish;

                    continue;
                }
                break;
            }
            return new TimeInterval(date, DateTime.MaxValue);
        }
        /// <summary>
        /// Backward mirror: a date with Start &lt; date &lt;= Finish jumps to Start; otherwise the
        /// gap runs from the Finish of the first interval in Descending order that finishes before
        /// date. Example: busy 8-10 and 11-15, date 16, effort 2h: gap 15-16 is too short so date
        /// becomes 11, gap 10-11 is too short so date becomes 8, giving DateTime.MinValue to 8.
        /// </summary>
        public TimeInterval GetPreviouseFreeInterval(DateTime date, TimeSpan effort)
        {
            if (this.InternalCollection == null && this.InternalCalculation)
            {
                this.InternalCollection = GetAssignemtns();
            }
            var assignments = this.InternalCalculation ? this.InternalCollection : GetAssignemtns();
            while (true)
            {

                if (assignments.Any(p => p.Start < date && p.Finish >= date))
                {
                    var x = assignments.First(p => p.Start < date && p.Finish >= date);
                    date = x.Start;

                    continue;
                }
                if (assignments.Any(p => p.Finish < date))
                {
                    var nextInterval = assignments.Descending.First(p => p.Finish < date);
                    var freeinterval = new TimeInterval(nextInterval.Finish, date);
                    if (freeinterval.Duration >= effort)
                        return freeinterval;
                    date = nextInterval.Start;

                    continue;
                }
                break;
            }
            return new TimeInterval(DateTime.MinValue, date);

        }
        /// <summary>
        /// The raw gap is measured in clock time; the start is then moved to the schedule's next
        /// working time and the finish computed in working time. If that finish overruns the gap,
        /// the search resumes at the gap's end, which lies inside the next busy interval and so is
        /// skipped past. The last gap is open-ended, so a fit is eventually found.
        /// </summary>
        public TimeInterval GetFreeIntervalFromDate(DateTime date, TimeSpan effort, Schedule taskschedule)
        {
            try
            {
                // Every inner search in this loop reuses one assignment snapshot instead of
                // rebuilding it on each pass.
                this.InternalCalculation = true;
                while (true)
                {
                    var free = this.GetFreeIntervalFromDate(date, effort);
                    var newstart = taskschedule.GetNextWorkTime(free.Start);
                    var finish = taskschedule.GetFinish(newstart, effort);
                    if (finish <= free.Finish)
                    {
                        return new TimeInterval(newstart, finish);
                    }
                    // not enough
                    date = free.Finish;
                }
            }
            finally
            {
                // Runs even when the schedule throws, so later standalone searches never see a
                // stale cache.
                this.InternalCalculation = false;
            }
        }
        /// <summary>
        /// Backward counterpart. Working time is placed back from the gap's end to find a
        /// start, then forward from that start to find the finish. The placement fits only if that
        /// start stays inside the gap.
        /// </summary>
        public TimeInterval GetPreviouseFreeInterval(DateTime date, TimeSpan effort, Schedule taskschedule)
        {
            try
            {
                this.InternalCalculation = true;
                while (true)
                {
                    var free = this.GetPreviouseFreeInterval(date, effort);
                    // Working time is placed backward from the raw gap's end, then the finish is
                    // recomputed forward from the start found, so it can land before free.Finish
                    // when that end is non-working.
                    var start = taskschedule.GetStart(free.Finish, effort);
                    var finish = taskschedule.GetFinish(start, effort);
                    if (start >= free.Start)
                    {
                        return new TimeInterval(start, finish);
                    }
                    // not enough
                    date = free.Start;
                }
            }
            finally
            {
                // Resets the flag and clears the cache as in the forward overload.
                this.InternalCalculation = false;
            }
        }


    }
}
