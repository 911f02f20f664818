using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which the manufacturing order is the parent or
            /// the child, with both orders' header, the quantity of the item on the linked lines
            /// (the child's header for child type HR, else its co-product line; the parent's
            /// component line) and the item's stock, in the columns the relations screen shows.
            /// </summary>
            public static CTRecordset GetAllExtendedRelationsForSpecificMor(string token, string docEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"Code\", T0.\"U_ChildDocEntry\" AS \"ChildEntry\", C.\"DocNum\" AS \"ChildNumber\", C.\"U_ItemCode\" AS \"ChildItemCode\", " +
                    "C.\"U_Revision\" AS \"ChildRevision\", CAST(C.\"U_Quantity\" AS FLOAT) AS \"ChildQuantity\", T0.\"U_ItemCode\" AS \"ItemCode\", T0.\"U_Revision\" AS \"Revision\", " +
                    "CAST(CASE WHEN T0.\"U_ChildType\" = 'HR' THEN C.\"U_Quantity\" ELSE CL.\"U_PlannedQty\" END AS FLOAT) AS \"ChildCompQuantity\", " +
                    "T0.\"U_ChildLineNum\" AS \"ChildLineNum\", T0.\"U_ChildType\" AS \"ChildType\", CAST(I.\"OnHand\" AS FLOAT) AS \"OnStock\", " +
                    "CAST(I.\"IsCommited\" AS FLOAT) AS \"Commited\", CAST(I.\"OnOrder\" AS FLOAT) AS \"Ordered\", CAST(T0.\"U_Quantity\" AS FLOAT) AS \"AssignmentQuantity\", " +
                    "T0.\"U_ParentDocEntry\" AS \"ParentEntry\", P.\"DocNum\" AS \"ParentNumber\", P.\"U_ItemCode\" AS \"ParentItemCode\", P.\"U_Revision\" AS \"ParentRevision\", " +
                    "CAST(P.\"U_Quantity\" AS FLOAT) AS \"ParentQuantity\", CAST(PL.\"U_PlannedQty\" AS FLOAT) AS \"ParentCompQuantity\", T0.\"U_ParentLineNum\" AS \"ParentLineNum\" " +
                    "FROM \"@DORBEFEN_OMAR\" T0 " +
                    "LEFT JOIN \"@DORBEFEN_OMOR\" C ON C.\"DocEntry\" = T0.\"U_ChildDocEntry\" " +
                    "LEFT JOIN \"@DORBEFEN_MOR1\" CL ON CL.\"DocEntry\" = T0.\"U_ChildDocEntry\" AND CL.\"LineId\" = T0.\"U_ChildLineNum\" " +
                    "LEFT JOIN \"@DORBEFEN_OMOR\" P ON P.\"DocEntry\" = T0.\"U_ParentDocEntry\" " +
                    "LEFT JOIN \"@DORBEFEN_MOR3\" PL ON PL.\"DocEntry\" = T0.\"U_ParentDocEntry\" AND PL.\"LineId\" = T0.\"U_ParentLineNum\" " +
                    "LEFT JOIN \"OITM\" I ON I.\"ItemCode\" = T0.\"U_ItemCode\" " +
                    "WHERE T0.\"U_ParentDocEntry\" = @p0 OR T0.\"U_ChildDocEntry\" = @p0 ORDER BY T0.\"Code\"",
                    Convert.ToInt32(docEntry));
                return rs;
            }
        }
    }
}
