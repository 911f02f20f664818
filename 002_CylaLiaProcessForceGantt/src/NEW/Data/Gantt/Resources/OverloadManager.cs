/*
 * Keeps one OverloadCallendar per resource code, created on first request from the
 * ResourceManager's resources and cached, so the exclusion lists filled for a resource persist
 * across calls. Group calendars are built anew on each request and copy the per-resource
 * exclusions at that moment. Remove takes a path entry's task items back out of the per-resource
 * ExcludedPFTasks lists, and RemoveTemporaryAvailability clears the temporary assignments of every
 * resource on the dispatcher thread.
 */
using DlhSoft.Windows.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources
{
    internal class OverloadManager
    {
        /// <summary>
        /// One line per cached calendar with the sizes of its three exclusion lists, framed by a
        /// header and a dashed line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"OverloadCallendar");
            foreach (var item in this.CallendarDictionary)
            {
                sb.AppendLine($"{item.Key} - PF Entries-{item.Value.ExcludedPFTasks.Count} Tasks-{item.Value.ExcludedTasks.Count} MORS-{item.Value.ExcludedList.Count}");
            }
            sb.AppendLine($"-----------------");
            return sb.ToString();
        }
        internal OverloadManager(ResourceManager manager)
        {
            this.ResourceManager = manager;
            this.CallendarDictionary = new Dictionary<string, OverloadCallendar>();
        }
        internal ResourceManager ResourceManager { get; set; }
        internal Dictionary<string, OverloadCallendar> CallendarDictionary { get; set; }
        /// <summary>
        /// The first request for a code creates the calendar and caches it; later requests return
        /// the same instance. An unknown code throws and caches nothing.
        /// </summary>
        public OverloadCallendar GetOverloadCallendar(string resourceCode)
        {
            if (CallendarDictionary.ContainsKey(resourceCode))
            {
                return CallendarDictionary[resourceCode];
            }
            else
            {
                var res = this.ResourceManager.Resources.FirstOrDefault(p => (p.Item as Resource).ResourceCode == resourceCode);
                if (res == null)
                    throw new Exception($"Resource {resourceCode} not found");
                var calendar = new OverloadCallendar(res);

                CallendarDictionary.Add(resourceCode, calendar);

                return calendar;

            }
        }
       
        /// <summary>
        /// For each operation in the entry's path, finds the child of the entry's MO item whose
        /// ExchangeData is that operation, falling back to the children of the alternative MO
        /// tasks; no match throws. The non-labour children of that item are then removed from the
        /// ExcludedPFTasks of their own resource's calendar, which is created if absent.
        /// </summary>
        public void Remove(Tasks.TaskMovingManager.PathCalculationItem entry)
        {
            var currentMOItem = entry.GetMorPFTaskItem();
            foreach (CylaLia.ProcessForce.Scheduling.Task.IOperationTask item in entry.PathToCalculate)
            {
                System.Collections.Generic.IEnumerable<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.IPFTaskItem> items = from p in currentMOItem.Childs
                                                                                                                             where p.ExchangeData == item
                                                                                                                             select p;
                var currentchildeitem = items.FirstOrDefault();
                if (currentchildeitem == null)
                {
                    // Every alternative is checked, so when several hold a matching child the last
                    // one found wins.
                    foreach (var dhlTasks in entry.AlternativeMorsDhlTasks.Select(r => r.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.IPFTaskItem).ToList())
                    {
                        if (dhlTasks.Childs.Any(a => a.ExchangeData == item))
                            currentchildeitem = dhlTasks.Childs.First(a => a.ExchangeData == item);
                    }
                }
                if (currentchildeitem == null)
                {
                    throw new Exception("Huston we have a problem here ");
                }
                 // Cast requires each non-labour child to be a TaskItem; Remove does nothing for
                 // an item that is not in the list.
                 foreach (var taskItem in currentchildeitem.Childs.Where(p => p.ResourceType != Tasks.ExchangeData.ResourceType.Labour).Cast<Tasks.TaskItem>())
                {
                    var resourceCode = taskItem.ResourceCode;
                    GetOverloadCallendar(resourceCode).ExcludedPFTasks.Remove(taskItem);
                }
            }
        }

        /// <summary>
        /// Codes with no matching resource are dropped silently; it throws only when none match.
        /// The result is never cached, so each call copies the current exclusions.
        /// </summary>
        public OverloadCallendar GetOverloadCallendar(string[] resourceCodes)
        {
            var realResources = this.ResourceManager.Resources.Where(p => resourceCodes.Contains((p.Item as Resource).ResourceCode)).Select(p => p).ToArray();
            if (realResources.Any() == false)
            {
                throw new Exception($"Resourcs not found");
            }
            return new OverloadCallendar(realResources, this);
        }
        internal void RemoveTemporaryAvailability()
        {
            // Resource items are touched only on the dispatcher's thread; from any other thread
            // Invoke blocks until the clearing has run there.
            if (System.Threading.Thread.CurrentThread != this.ResourceManager.Dispatcher.Thread)
            {
                this.ResourceManager.Dispatcher.Invoke(new Action( () =>
                {
                    foreach (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource item in this.ResourceManager.Resources.Select(p => p.Item))
                    {
                        item.ClearTemporaryAssignedItems();
                    }
                }));
            }
            else
                foreach (CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource item in this.ResourceManager.Resources.Select(p => p.Item))
                {
                    item.ClearTemporaryAssignedItems();
                }
        }
    }
}
