// Written from its callers in this repo (the team, down time and maintenance screens read an
// employee's names from it).

using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class EmployeeTools
    {
        /// <summary>
        /// The employee's master data record (OHEM) as column name -> value (as text: firstName,
        /// lastName, ...); empty when there is no such employee.
        /// </summary>
        public static Dictionary<string, string> GetEmployeeData(string token, int employeeId)
        {
            var data = new Dictionary<string, string>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT * FROM \"OHEM\" WHERE \"empID\" = @p0", employeeId);
                if (rs.RecordCount == 0)
                {
                    return data;
                }
                for (int i = 0; i < rs.Fields.Count; i++)
                {
                    data[rs.Fields.Item(i).Name] = Convert.ToString(rs.Fields.Item(i).Value);
                }
            }
            return data;
        }
    }
}
