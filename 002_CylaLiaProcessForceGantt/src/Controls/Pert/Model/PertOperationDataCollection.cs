/*
 * XML root holding an array of OperationData and a Source string, with static helpers that write a
 * whole instance to a string and read one back through XmlSerializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Model
{
    [Serializable()]
    public class PertOperationDataCollection
    {
        public static string Serialize(PertOperationDataCollection data)
        {
            var sw = new StringWriter();
            var ser = new XmlSerializer(typeof(PertOperationDataCollection));
            ser.Serialize(sw, data);
            return sw.GetStringBuilder().ToString();
        }

        public static PertOperationDataCollection Deserialize(string xml)
        {
            var sw = new StringReader(xml);
            var ser = new XmlSerializer(typeof(PertOperationDataCollection));
            return (PertOperationDataCollection)ser.Deserialize(sw);
        }
        public PertOperationDataCollection()
        {
            
        }
        /// <summary>
        /// OperationData's read-only label properties are not serialized, so only its settable
        /// values travel in this XML.
        /// </summary>
        public OperationData[] Data { get; set; }
        public string Source { get; set; }
    }
}
