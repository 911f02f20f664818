/*
 * Defines an XML-serializable calendar with a code, a name and separate lists of time intervals
 * for working hours, exceptions and holidays. Each interval carries its day, start and end dates,
 * remarks and a duration.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData {
    [Serializable]
    public class ECallendar {
        public string CalendarCode { get; set; }
        public string CallendarName { get; set; }
        public List<ETimeInterval> WorkingHours { get; set; }
        public List<ETimeInterval> Exceptions { get; set; }
        public List<ETimeInterval> Holidays { get; set; }
    }

    [Serializable]
    public class ETimeInterval {
        public string Day { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Remarks { get; set; }

        [XmlIgnore]
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// Duration is written through this string as an xs:duration attribute. For example, eight
        /// hours serializes as PT8H and reads back to the same TimeSpan.
        /// </summary>
        [XmlAttribute("Duration", DataType = "duration")]
        public string XmlDuration {
            get { return XmlConvert.ToString(Duration); }
            set { Duration = XmlConvert.ToTimeSpan(value); }
        }
    }
}
