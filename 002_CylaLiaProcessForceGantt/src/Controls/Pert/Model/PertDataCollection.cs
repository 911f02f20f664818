/*
 * XML root for an array of PertData, with static helpers that turn a whole collection into an XML
 * string and back through XmlSerializer. Deserialize throws InvalidOperationException when the
 * text does not match this type's XML shape.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Model
{
    [Serializable()]
    public class PertDataCollection
    {
        public static string Serialize(PertDataCollection data)
        {
            var sw = new StringWriter();
            var ser = new XmlSerializer(typeof(PertDataCollection));
            ser.Serialize(sw, data);
            return sw.GetStringBuilder().ToString();
        }

        public static PertDataCollection Deserialize(string xml)
        {
            var sw = new StringReader(xml);
            var ser = new XmlSerializer(typeof(PertDataCollection));
            return (PertDataCollection)ser.Deserialize(sw);
        }
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the root on load.
        /// </summary>
        public PertDataCollection()
        {
            
        }
        public PertData[] Data { get; set; }
    }
}
