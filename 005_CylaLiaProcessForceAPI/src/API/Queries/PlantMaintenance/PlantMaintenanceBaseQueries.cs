// Plant maintenance queries of the maintenance order screen, written from their callers over the
// client's tables.
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.PlantMaintenance
{
    public class PlantMaintenanceBaseQueries
    {
        /// <summary>
        /// The employee (OHEM.empID, as text) linked to the logged-on user (OUSR.USERID by its user
        /// code); empty when the user has no employee.
        /// </summary>
        public string GetCurrentEmployeeId(string token = "")
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"empID\" FROM \"OHEM\" T0 INNER JOIN \"OUSR\" T1 ON T1.\"USERID\" = T0.\"userId\" WHERE T1.\"USER_CODE\" = @p0",
                    ConnectionHolder.GetCompany(token).UserName);
                return rs.RecordCount == 0 ? string.Empty : Convert.ToString(rs.Fields.Item("empID").Value);
            }
        }

        /// <summary>The items (column itemCode) that have customer equipment cards (OINS).</summary>
        public CTRecordset GetEquipmentCardItems(string token = "")
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT T0.\"itemCode\" FROM \"OINS\" T0");
            return rs;
        }
    }
}
