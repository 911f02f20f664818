using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.StandardHours
{
    /// <summary>The standard working hours of a resource calendar, Monday to Friday (UDO and table
    /// DORBEFEN_ORSH; the start and end of each day are times).</summary>
    public interface IResourceCalendarStandardHours : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        DateTime U_MondayStart { get; set; }
        DateTime U_MondayEnd { get; set; }
        DateTime U_TuesdayStart { get; set; }
        DateTime U_TuesdayEnd { get; set; }
        DateTime U_WednesdayStart { get; set; }
        DateTime U_WednesdayEnd { get; set; }
        DateTime U_ThursdayStart { get; set; }
        DateTime U_ThursdayEnd { get; set; }
        DateTime U_FridayStart { get; set; }
        DateTime U_FridayEnd { get; set; }
    }

    [UDOObject(ObjectTypes.ResourceCalendarStandardHours)]
    public class ResourceCalendarStandardHours : UDOBean, IResourceCalendarStandardHours
    {
        public ResourceCalendarStandardHours(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ORSH"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORSH"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_MondayStart { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_MondayEnd { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_TuesdayStart { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_TuesdayEnd { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_WednesdayStart { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_WednesdayEnd { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ThursdayStart { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_ThursdayEnd { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_FridayStart { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_FridayEnd { get { return Get<DateTime>(); } set { Set(value); } }
    }
}
