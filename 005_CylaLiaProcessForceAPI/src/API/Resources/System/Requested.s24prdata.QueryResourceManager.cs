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
