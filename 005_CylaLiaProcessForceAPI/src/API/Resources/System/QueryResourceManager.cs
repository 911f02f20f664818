using System;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Resources.System
{
    /// <summary>
    /// Queries kept as named texts: GetResurce(name) gives the text of the member of that name (as the
    /// technology resources are read).
    /// </summary>
    public static partial class QueryResourceManager
    {
        public static string GetResurce(string name)
        {
            var field = typeof(QueryResourceManager).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
                throw new ArgumentException("No query named " + name, nameof(name));
            return (string)field.GetValue(null);
        }

        /// <summary>
        /// A batch (@batchNo) of an item (@itemCode) held for picking: one row per bin with the
        /// quantity of the pick orders' lines of the batch not issued yet that are allocated to it
        /// (OnPick), and a row without a bin code with that quantity over all pick orders (OnPick) and
        /// the batch's committed quantity in the warehouses (CommitQty, OBTQ).
        /// </summary>
        private static readonly string AdditionalBatchDetailsInventory =
            "SELECT '' AS \"BinCode\", " +
            "(SELECT IFNULL(SUM(P.\"U_Quantity\"), 0) FROM \"@DORBEFEN_POR2\" P WHERE P.\"U_ItemCode\" = @itemCode AND P.\"U_BnDistNumber\" = @batchNo AND IFNULL(P.\"U_Issued\", 'N') <> 'Y') AS \"OnPick\", " +
            "(SELECT IFNULL(SUM(Q.\"CommitQty\"), 0) FROM \"OBTQ\" Q INNER JOIN \"OBTN\" N ON N.\"AbsEntry\" = Q.\"MdAbsEntry\" WHERE N.\"ItemCode\" = @itemCode AND N.\"DistNumber\" = @batchNo) AS \"CommitQty\" " +
            "FROM DUMMY " +
            "UNION ALL " +
            "SELECT B.\"BinCode\", SUM(A.\"U_Quantity\") AS \"OnPick\", 0 AS \"CommitQty\" FROM \"@DORBEFEN_POR5\" A " +
            "INNER JOIN \"@DORBEFEN_POR2\" P ON P.\"DocEntry\" = A.\"DocEntry\" AND P.\"LineId\" = A.\"U_SnAndBnLine\" " +
            "INNER JOIN \"OBIN\" B ON B.\"AbsEntry\" = A.\"U_BinAbsEntry\" " +
            "WHERE P.\"U_ItemCode\" = @itemCode AND P.\"U_BnDistNumber\" = @batchNo AND IFNULL(P.\"U_Issued\", 'N') <> 'Y' " +
            "GROUP BY B.\"BinCode\"";
    }
}

namespace CylaLia.ProcessForce.API.Resources.System
{
    public static partial class QueryResourceManager
    {
        /// <summary>
        /// The manufacturing orders the pick receipt copies from when batches are created on orders: those not
        /// finished or closed, with their product, quantity, parent order and status (the data selector's columns).
        /// </summary>
        // A judgement: no file names the orders; the open ones are those a receipt can still be made for.
        private static readonly string GetMORsWithBatchCreateSettings =
            "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_ItemCode\", T0.\"U_Quantity\", T0.\"U_ParentMorDocNum\", T0.\"U_ParentMorDocEntry\", T0.\"U_Status\" " +
            "FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"U_Status\" NOT IN ('FI', 'CL') ORDER BY T0.\"DocNum\"";
    }
}
