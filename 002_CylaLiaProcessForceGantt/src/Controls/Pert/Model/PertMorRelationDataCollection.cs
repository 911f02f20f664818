/*
 * XML root holding an array of MORRelationData and a Source string. Serialize and Deserialize
 * round-trip a whole instance through an XmlSerializer built for this type. Deserialize throws
 * InvalidOperationException when the text does not fit that shape.
 */
using System.IO;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.Controls.Pert.Model
{
    public class PertMorRelationDataCollection
    {
        public static string Serialize(PertMorRelationDataCollection data)
        {
            var sw = new StringWriter();
            var ser = new XmlSerializer(typeof(PertMorRelationDataCollection));
            ser.Serialize(sw, data);
            return sw.GetStringBuilder().ToString();
        }

        public static PertMorRelationDataCollection Deserialize(string xml)
        {
            var sw = new StringReader(xml);
            var ser = new XmlSerializer(typeof(PertMorRelationDataCollection));
            return (PertMorRelationDataCollection)ser.Deserialize(sw);
        }
        /// <summary>
        /// XmlSerializer requires this public parameterless constructor to create the root while
        /// reading.
        /// </summary>
        public PertMorRelationDataCollection()
        {
            
        }
        public MORRelationData[] Data { get; set; }
        public string Source { get; set; }
    }
}
