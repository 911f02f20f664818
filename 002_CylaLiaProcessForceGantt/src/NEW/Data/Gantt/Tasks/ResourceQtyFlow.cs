/*
 * Turns a resource task's run rate into a series of timed output events. The constructor works out
 * a period (Frequency) and the quantity made per period (QtyPerFrequency) from the resource's rate
 * type. GenerateFlow then walks the work-time intervals of the resource's schedule between two
 * dates and emits an event each time a full period of working time has passed, carrying a partial
 * period across non-working gaps. The events are returned and also kept in GeneratedData, which
 * OverlappingManager reads after calling GenerateFlow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    class ResourceQtyFlow
    {

        /// <summary>
        /// One output event; SumQuantity is the running total of all events up to and including
        /// this one.
        /// </summary>
        internal class FlowData
        {
            public DateTime Date { get; set; }
            public Double Quantity { get; set; }
            public Double SumQuantity { get; set; }
            public override string ToString()
            {
                return string.Format("{0} Qty:{1} Sum:{2}", Date, Quantity, SumQuantity);
            }
        }

        /// <summary>
        /// Null until GenerateFlow runs; each call replaces it with a new list.
        /// </summary>
        public List<FlowData> GeneratedData { get; set; }
        /// <summary>
        /// Frequency and QtyPerFrequency are computed only here, so later changes to the resource's
        /// rate fields are not reflected.
        /// </summary>
        public ResourceQtyFlow(TaskItem rsc)
        {
            Resource = rsc;
            MinumumFrequency = TimeSpan.FromMinutes(1);
            ComputeFlowFrequency();
        }

        public ResourceQtyFlow(TaskItem rsc, TimeSpan minimumFrequency)
        {
            Resource = rsc;
            MinumumFrequency = minimumFrequency;
            ComputeFlowFrequency();
        }

        public TimeSpan MinumumFrequency { get; private set; }
        public TaskItem Resource { get; set; }
        public TimeSpan Frequency { get; private set; }
        public Double QtyPerFrequency { get; private set; }
       
        public List<FlowData> GenerateFlow()
        {
            return GenerateFlow(Resource.RunStartTime, Resource.RunEndTime);
        }
        public List<FlowData> GenerateFlow(DateTime start, DateTime end)
        {
            DlhSoft.Windows.Data.Schedule schedule = Resource.CurrentSchedule;

            List<FlowData> flows = new List<FlowData>();

            // A zero Frequency, for example a rate type that neither switch handles, or a reversed
            // range gives a single event at start with one period's quantity.
            if (this.Frequency == TimeSpan.Zero || start > end)
            {
                FlowData tmpNew = new FlowData();
                tmpNew.Date = start;
                tmpNew.Quantity = QtyPerFrequency;
                tmpNew.SumQuantity = QtyPerFrequency;
                flows.Add(tmpNew);

                GeneratedData = flows;
                return flows;
            }
              
            var intervals = schedule.GetNextWorkTimeIntervals(start, end - start);

            // Working time already counted toward the next event, carried over from earlier
            // intervals that ended too soon.
            var timespan = TimeSpan.Zero;
            DateTime currentDate = DateTime.MinValue;

            int index = 0;
            var interval = intervals.FirstOrDefault();
            // The list's count never changes inside the loop, so it ends only through the break
            // once every interval has been used.
            while (intervals.Count > 0)
            {
                if (currentDate == DateTime.MinValue)
                    currentDate = interval.Start;


                // For example, with a 10 min Frequency and intervals 8:00-8:25 and 9:00-9:30,
                // events fall at 8:10 and 8:20. The 5 min left at 8:25 carries over, giving events
                // at 9:05, 9:15 and 9:25.
                if (currentDate + (this.Frequency - timespan) <= interval.Finish)
                {
                    DateTime tmp = currentDate + (this.Frequency - timespan);
                    FlowData tmpNew = new FlowData();
                    tmpNew.Date = tmp;
                    tmpNew.Quantity = QtyPerFrequency;
                    // Recomputes the running total by summing every earlier event.
                    tmpNew.SumQuantity = flows.Sum(p => p.Quantity) + QtyPerFrequency;
                    flows.Add(tmpNew);
                    currentDate = tmp;
                    timespan = TimeSpan.Zero;
                }
                else
                {
                    timespan += interval.Finish - currentDate;
                    index++;

                    if (intervals.Count == index)
                        break;
                    interval = intervals[index];
                    currentDate = interval.Start;

                }

            }

            // If no full period fits in the working time, one event is placed at the end of the
            // first interval. Empty intervals return an empty list.
            if (flows.Count == 0 && intervals.Count() > 0)
            {
                FlowData tmpNew = new FlowData();
                tmpNew.Date = intervals[0].Finish;
                tmpNew.Quantity = QtyPerFrequency;
                tmpNew.SumQuantity = QtyPerFrequency;
                flows.Add(tmpNew);
            }
            GeneratedData = flows;
            return flows;
        }


        /// <summary>
        /// For a resource with cycles, only the three fixed rate types set a period, and the
        /// quantity is CycleCap times NumberOfResources. Any other rate type leaves Frequency at
        /// zero, which sends GenerateFlow to its single-event path.
        /// </summary>
        private void ComputeFlowFrequency()
        {
            if (Resource.HasCycles)
            {
                switch (Resource.RunRate)
                {
                    case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedSeconds:
                        Frequency = TimeSpan.FromSeconds(Resource.RunValue); break;
                    case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedMinutes:
                        Frequency = TimeSpan.FromMinutes(Resource.RunValue); break;
                    case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedHours:
                        Frequency = TimeSpan.FromHours(Resource.RunValue); break;
                        default :
                        break;
             
                }
                QtyPerFrequency = Resource.CycleCap * Resource.NumberOfResources;
                return;
            }

            // Fixed rate types give one QuantityPerResource per period. Per-piece types give
            // NumberOfResources pieces every RunValue units. Pieces-per types use a one-unit
            // period. An unmatched type leaves both values at zero.
            switch (Resource.RunRate)
            {
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedSeconds:
                    Frequency = TimeSpan.FromSeconds(Resource.RunValue);
                    QtyPerFrequency = Resource.QuantityPerResource;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedMinutes:
                    Frequency = TimeSpan.FromMinutes(Resource.RunValue);
                    QtyPerFrequency = Resource.QuantityPerResource;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedHours:
                    Frequency = TimeSpan.FromHours(Resource.RunValue);
                    QtyPerFrequency = Resource.QuantityPerResource;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.SecondsPerPiece:
                    Frequency = TimeSpan.FromSeconds(Resource.RunValue);
                    QtyPerFrequency = Resource.NumberOfResources;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.MinutesPerPiece:
                    Frequency = TimeSpan.FromMinutes(Resource.RunValue);
                    QtyPerFrequency = Resource.NumberOfResources;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.HoursPerPiece:
                    // RunValue/60 hours equals RunValue minutes. For example, RunValue 2 and
                    // NumberOfResources 3 give a 2 min period with qty 0.05.
                    Frequency = TimeSpan.FromHours(Resource.RunValue/60.0);
                    QtyPerFrequency = Resource.NumberOfResources/60.0;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.PiecesPerSecond:
                    Frequency = TimeSpan.FromSeconds(1);
                    QtyPerFrequency =Resource.RunValue * Resource.NumberOfResources ;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.PiecesPerMinute:
                    Frequency = TimeSpan.FromMinutes(1);
                    QtyPerFrequency = Resource.RunValue * Resource.NumberOfResources;
                    break;
                case CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.PiecesPerHour:
                    // An hourly rate spread over one-minute periods. For example, RunValue 120 and
                    // NumberOfResources 1 give 2 pieces each minute.
                    Frequency = TimeSpan.FromHours(1.0/60);
                    QtyPerFrequency =(Resource.RunValue * Resource.NumberOfResources)/60.0;
                    break;
          
            }




        }
    }
}
