using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    /// <summary>
    /// The load chart of a resource or a resource group: for each day of the loaded tasks' range,
    /// the working hours its calendars give and the hours its allocations take.
    /// </summary>
    public class ResourceChartModel : INotifyPropertyChanged
    {
        private ResourceChartSelectionItem _resourceCode;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The board whose tasks and resources are charted.</summary>
        public GantModel Model { get; set; }

        /// <summary>The resources and groups that can be charted.</summary>
        public List<ResourceChartSelectionItem> Selections { get; private set; } = new List<ResourceChartSelectionItem>();

        /// <summary>The resource or group charted (none: nothing is charted).</summary>
        public ResourceChartSelectionItem ResourceCode
        {
            get { return _resourceCode; }
            set
            {
                _resourceCode = value;
                OnPropertyChanged("ResourceCode");
                CalculateData();
            }
        }

        /// <summary>Per day: (date, available hours, booked hours).</summary>
        public List<Tuple<DateTime, double, double>> Load { get; private set; } = new List<Tuple<DateTime, double, double>>();

        /// <summary>Takes the board's resources and groups as what can be charted.</summary>
        public void InitDataFromGant()
        {
            var resources = Model == null || Model.Resources == null ? new List<Resource>() : Model.Resources.ToList();
            Selections = resources.Select(p => new ResourceChartSelectionItem { IsResource = true, Code = p.ResourceCode, Name = p.ResourceName })
                .Concat(resources.Where(p => !string.IsNullOrEmpty(p.GroupCode)).GroupBy(p => p.GroupCode)
                    .Select(g => new ResourceChartSelectionItem { IsResource = false, Code = g.Key, Name = g.First().GroupName }))
                .ToList();
            OnPropertyChanged("Selections");
            CalculateData();
        }

        /// <summary>Works out the charted resource's (or group's) load again from the allocations as they are now.</summary>
        public void CalculateData()
        {
            var load = new List<Tuple<DateTime, double, double>>();
            if (Model != null && ResourceCode != null && Model.Resources != null)
            {
                var resources = Model.Resources.Where(p => ResourceCode.IsResource ? p.ResourceCode == ResourceCode.Code : p.GroupCode == ResourceCode.Code).ToList();
                var codes = resources.Select(p => p.ResourceCode).ToList();
                var allocations = Model.Tasks.Where(p => p.Type == TaskType.Resource && codes.Contains(p.ResourceCode) && p.Start < p.Finish).ToList();
                var from = Model.RsxControlMinDate.Date;
                var to = Model.RsxControlMaxDate.Date;
                for (var day = from; day <= to; day = day.AddDays(1))
                {
                    var next = day.AddDays(1);
                    double available = resources.Sum(r => r.Schedule == null ? 24 : r.Schedule.GetEffort(day, next).TotalHours);
                    double booked = allocations.Sum(a => Overlap(a.Start, a.Finish, day, next));
                    load.Add(Tuple.Create(day, available, booked));
                }
            }
            Load = load;
            OnPropertyChanged("Load");
        }

        private static double Overlap(DateTime start, DateTime finish, DateTime from, DateTime to)
        {
            var s = start > from ? start : from;
            var f = finish < to ? finish : to;
            return f > s ? (f - s).TotalHours : 0;
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
