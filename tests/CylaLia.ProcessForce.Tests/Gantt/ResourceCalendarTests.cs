using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using DlhSoft.Windows.Data;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Gantt
{
    /// <summary>
    /// A resource's calendar as the add-on sends it in the scheduling package: a task's working
    /// effort runs over the working hours of the week days, skipping weekends and holidays.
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
    }
}
