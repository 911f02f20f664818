using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    public static partial class QualityControlTools
    {
        /// <summary>
        /// The absolute entry (OSRN) of the item's serial number with the system number given, the key
        /// the client's serial number details screen opens; 0 when there is none.
        /// </summary>
        public static int GetSerialAbsEntryCode(string token, string itemCode, int sysNumber)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"AbsEntry\" FROM \"OSRN\" WHERE \"ItemCode\" = @p0 AND \"SysNumber\" = @p1", itemCode, sysNumber);
                return rs.RecordCount == 0 ? 0 : Convert.ToInt32(rs.Fields.Item("AbsEntry").Value);
            }
        }
    }
}
