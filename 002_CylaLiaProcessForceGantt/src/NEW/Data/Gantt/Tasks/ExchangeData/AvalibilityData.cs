/*
 * Carries resource availability as XML. A package holds a date range, a data type, a resource
 * parameter and a list of per-resource minute entries, and converts itself to and from XML with
 * XmlSerializer, on a stream or on a string. The string overloads wrap the stream ones: reading
 * encodes the text as UTF-8 first, and writing goes through a memory stream that is read back as
 * text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    [Serializable]
    public class AvalibilityData
    {
        public int Minutes { get; set; }
        public int DocEntry { get; set; }

       public string  RscCode{get;set;}
    }




    [Serializable]
    public class AvalibilityDataPackage
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

       /// <summary>
       /// Public field rather than a property; XmlSerializer still reads and writes public fields,
       /// so the entries appear in the XML.
       /// </summary>
       public List<AvalibilityData> Data;

        public string DataType { get; set; }

        public string RscParameter { get; set; }


        public static AvalibilityDataPackage Deserialize(System.IO.Stream str)
        {
            XmlSerializer xs = new XmlSerializer(typeof(AvalibilityDataPackage));


            return (AvalibilityDataPackage)xs.Deserialize(str);

        }


        public void Serialize(System.IO.Stream xtr)
        {
            var xmlSerializer = new XmlSerializer(typeof(AvalibilityDataPackage));

            xmlSerializer.Serialize(xtr, this);
        }

        public static AvalibilityDataPackage Deserialize(string str)
        {
            // The string is turned into UTF-8 bytes so that the stream overload can parse it.
            return Deserialize(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(str)));
        }

        public string Serialize()
        {
            var ms = new System.IO.MemoryStream();
            Serialize(ms);
            // Serialize leaves the position at the end of the stream; without the rewind ReadToEnd
            // would return an empty string.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            return new System.IO.StreamReader(ms).ReadToEnd();
        }

    }
}
