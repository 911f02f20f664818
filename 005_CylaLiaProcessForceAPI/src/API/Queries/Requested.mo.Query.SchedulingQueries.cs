using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which any of the manufacturing orders is the
            /// parent or the child, in the columns GetAllRelations gives.
            /// </summary>
            public static CTRecordset GetAllRelationsBulk(string token, List<int> docEntries)
            {
                var rs = new CTRecordset(token);
                if (docEntries == null || docEntries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", docEntries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT T0.\"U_ItemCode\", T0.\"U_Revision\", CAST(T0.\"U_Quantity\" AS FLOAT) AS \"U_Quantity\", T0.\"U_ParentDocEntry\", T0.\"U_ParentLineNum\", " +
                    "T0.\"U_ChildDocEntry\", T0.\"U_ChildLineNum\", T0.\"U_ChildType\" FROM \"@DORBEFEN_OMAR\" T0 " +
                    "WHERE T0.\"U_ParentDocEntry\" IN (" + parameters + ") OR T0.\"U_ChildDocEntry\" IN (" + parameters + ") ORDER BY T0.\"Code\"",
                    docEntries.Cast<object>().ToArray());
                return rs;
            }
        }
    }
}
