using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries on the scheduling of manufacturing orders.</summary>
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which the manufacturing order is the parent or
            /// the child.
            /// </summary>
            public static CTRecordset GetAllRelations(string token, int docEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_ItemCode\", T0.\"U_Revision\", CAST(T0.\"U_Quantity\" AS FLOAT) AS \"U_Quantity\", T0.\"U_ParentDocEntry\", T0.\"U_ParentLineNum\", " +
                    "T0.\"U_ChildDocEntry\", T0.\"U_ChildLineNum\", T0.\"U_ChildType\" FROM \"@DORBEFEN_OMAR\" T0 " +
                    "WHERE T0.\"U_ParentDocEntry\" = @p0 OR T0.\"U_ChildDocEntry\" = @p0 ORDER BY T0.\"Code\"",
                    docEntry);
                return rs;
            }
        }
    }
}
