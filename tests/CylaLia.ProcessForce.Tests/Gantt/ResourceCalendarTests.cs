using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Scheduling.Task;
using DlhSoft.Windows.Data;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// A resource's calendar as the add-on sends it in the scheduling package: a task's working
    /// effort runs over the working hours of the week days, skipping weekends and holidays.
    /// A task's latest start before a fixed task further on (TaskItem.GetMax) leaves room for
    /// every operation between them.
    /// </summary>
    public class ResourceCalendarTests
    {
        [Fact]
        public void EffortRunsOverWorkingHoursAndSkipsHoliday()
        {
            var calendar = new ECallendar
            {
                CalendarCode = "C1",
                WorkingHours = new List<ETimeInterval>(),
                Exceptions = new List<ETimeInterval>(),
                Holidays = new List<ETimeInterval>
                {
                    // Monday 2026-03-09 is a holiday (the whole day).
                    new ETimeInterval { StartDate = new DateTime(2026, 3, 9), EndDate = new DateTime(2026, 3, 10) }
                }
            };
            foreach (var day in new[] { "MON", "TUE", "WED", "THU", "FRI" })
                calendar.WorkingHours.Add(new ETimeInterval { Day = day, StartDate = new DateTime(2000, 1, 1, 8, 0, 0), EndDate = new DateTime(2000, 1, 1, 16, 0, 0) });
            var sent = new SchedulingDataPackage
            {
                Resources = new List<EResource> { new EResource { ResourceCode = "M1", ResourceType = ResourceType.Machine, Callendar = calendar } }
            };

            var received = SchedulingDataPackage.Deserialize(sent.Serialize());
            var schedule = new Schedule("M1", new Callendar(received.Resources[0].Callendar).DayProvider);

            // Friday 14:00 + 10 h: 2 h on Friday, none at the weekend or on Monday, 8 h on Tuesday.
            Assert.Equal(new DateTime(2026, 3, 10, 16, 0, 0), schedule.GetFinish(new DateTime(2026, 3, 6, 14, 0, 0), TimeSpan.FromHours(10)));
        }

        [Fact]
        public void LatestStartAddsUpEveryOperationBeforeAFixedOne()
        {
            // Operations A -> B -> C -> D, each with one machine; D's machine (not in scheduling) starts at 20:00.
            DateTime at20 = new DateTime(2026, 3, 9, 20, 0, 0);
            var operations = new List<IPFTaskItem>();
            var machines = new List<TaskItem>();
            foreach (var status in new[] { TaskStatus.Scheduling, TaskStatus.Scheduling, TaskStatus.Scheduling, TaskStatus.Planned })
            {
                var operation = new TaskItem { Type = TaskType.Operation, Sisters = operations, Childs = new List<IPFTaskItem>() };
                if (operations.Count > 0)
                    operation.Predecessors = new List<IPredecessorItem> { new Link { TaskItem = operations[operations.Count - 1] } };
                var machine = new TaskItem { Type = TaskType.Resource, ResourceType = ResourceType.Machine, Parent = operation, Sisters = operation.Childs, Start = at20, Effort = TimeSpan.FromHours(2),
                    ExchangeData = new ManufacturingOrderResources { Status = status } };
                operation.Childs.Add(machine);
                operations.Add(operation);
                machines.Add(machine);
            }

            // B and C take 2 h each before 20:00, so A's 2 h machine starts by 14:00.
            Assert.Equal(at20.AddHours(-6), machines[0].GetMax(machines[0]));
        }

        class Link : IPredecessorItem
        {
            public ITaskItem TaskItem { get; set; }
            public DependencyType DependencyType { get; set; }
            public TimeSpan Lag { get; set; }
            public object Content { get; set; }
        }
    }
}
