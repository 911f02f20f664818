/*
 * Bundles what the scheduler exchanges in one XML document: connection and number-format settings
 * plus lists of manufacturing orders, calendars, resources, normalization data, alternative
 * resources, order relations and maintenance orders. Stream and string overloads pair up, and the
 * string forms go through the stream forms via an in-memory buffer.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Scheduling.Settings;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [System.Serializable()]
    public class SchedulingDataPackage
    {
        public string Server { get; set; }
        public string SystemDateTime { get; set; }
        public string SLDAddress { get; set; }
        public int DBSererType { get; set; }
        public string Databasename { get; set; }
        public string UserName { get; set; }
        public string WarningInformations { get; set; }
        public int DecimalPlaces { get; set; }
        public string DecimalSeparator { get; set; }
        public string ThousendSeparator { get; set; }
        public List<ManufacturingOrder> ManufacturingOrders { get; set; }
        public List<CalendarModel> Callendars { get; set; }
        public List<EResource> Resources { get; set; }
        public List<PlanningNormalizatiionData> NormalizationData { get; set; }
        public List<ManufacturingOrderResources> AlternativeResources { get; set; }
        public List<Relation> AdvancedMorRelations { get; set; }
        public List<MaintenanceOrder> MaintenanceOrders { get; set; }
        /// <summary>
        /// Builds a new XmlSerializer on each call and reads from the stream's current position;
        /// the stream is left open.
        /// </summary>
        public static SchedulingDataPackage Deserialize(Stream str)
        {
            XmlSerializer xs = new XmlSerializer(typeof(SchedulingDataPackage));
            return (SchedulingDataPackage)xs.Deserialize(str);
        }

        public void Serialize(Stream xtr)
        {
            XmlSerializer xs = new XmlSerializer(typeof(SchedulingDataPackage));
            xs.Serialize(xtr, this);
        }

        /// <summary>
        /// Turns the text into UTF-8 bytes and parses them from a memory stream, so the output of
        /// Serialize() can be read back.
        /// </summary>
        public static SchedulingDataPackage Deserialize(string str)
        {
            var strm = new System.IO.MemoryStream(System.Text.UTF8Encoding.UTF8.GetBytes(str));
            return Deserialize(strm);
        }
        /// <summary>
        /// Writes into a memory stream, rewinds it and reads it back as text; without the rewind
        /// the reader would start at the end and return an empty string.
        /// </summary>
        public string Serialize()
        {
            Stream strm = new System.IO.MemoryStream();
            Serialize(strm);
            strm.Seek(0, SeekOrigin.Begin);
            return new StreamReader(strm).ReadToEnd();
        }
    }
}
