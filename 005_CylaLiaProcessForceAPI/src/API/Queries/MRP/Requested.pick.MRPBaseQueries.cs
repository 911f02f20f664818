using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.MRP
{
    public partial class MRPBaseQueries
    {
        /// <summary>
        /// The manufacturing orders made for lines of the sales order given (their sales order lines,
        /// table DORBEFEN_MOR6), one row per order and line, by position: DocEntry, LineId (of the
        /// order's sales order line), U_ItemCode, U_Description, DocNum, U_Status, U_Quantity,
        /// U_RequiredDate, U_LineNo (the sales order's line); and U_IsViaMRP.
        /// </summary>
        public CTRecordset GetListOfAssignedManufacturingOrdersForSalesOrder(string token, int salesOrderDocEntry)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery(
                "SELECT T0.\"DocEntry\", T1.\"LineId\", T0.\"U_ItemCode\", T0.\"U_Description\", T0.\"DocNum\", T0.\"U_Status\", " +
                "T0.\"U_Quantity\", T0.\"U_RequiredDate\", T1.\"U_LineNo\", T1.\"U_IsViaMRP\" " +
                "FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_MOR6\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
                "WHERE T1.\"U_DocEntry\" = @p0 ORDER BY T0.\"DocNum\", T1.\"LineId\"",
                salesOrderDocEntry);
            return rs;
        }
    }
}
