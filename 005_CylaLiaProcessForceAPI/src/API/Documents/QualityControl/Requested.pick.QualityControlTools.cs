using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    /// <summary>One serial number of an item (OSRN): its system number and its three numbers.</summary>
    public class SerialNumberData
    {
        public int SystemNumber { get; set; }
        public string InternalNumber { get; set; }
        public string SupplementalNumber { get; set; }
        public string BatchId { get; set; }
    }

    public static partial class QualityControlTools
    {
        /// <summary>
        /// The item's serial numbers: system number, internal serial (DistNumber), manufacturer's
        /// serial (MnfSerial) and lot (LotNumber), by system number.
        /// </summary>
        public static List<SerialNumberData> GetSerialNumbersData(string token, string itemCode)
        {
            var list = new List<SerialNumberData>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"SysNumber\", \"DistNumber\", \"MnfSerial\", \"LotNumber\" FROM \"OSRN\" WHERE \"ItemCode\" = @p0 ORDER BY \"SysNumber\"", itemCode);
                while (!rs.EoF)
                {
                    list.Add(new SerialNumberData
                    {
                        SystemNumber = Convert.ToInt32(rs.Fields.Item("SysNumber").Value),
                        InternalNumber = Convert.ToString(rs.Fields.Item("DistNumber").Value),
                        SupplementalNumber = Convert.ToString(rs.Fields.Item("MnfSerial").Value),
                        BatchId = Convert.ToString(rs.Fields.Item("LotNumber").Value)
                    });
                    rs.MoveNext();
                }
            }
            return list;
        }
    }
}
