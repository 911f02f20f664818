using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>The quality control tests (DocEntry) made for the manufacturing order (U_TransType MO, U_MnfOrder).</summary>
        public CTRecordset GetMatchingQualityControlTestIds(string token, int manufacturingOrderId)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery(ManufacturingOrderTests + " ORDER BY T0.\"DocEntry\"", manufacturingOrderId);
            return rs;
        }

        /// <summary>
        /// As GetMatchingQualityControlTestIds, of the tests of the item and revision and, when an
        /// operation code is given, of that operation (U_MnfOprCode).
        /// </summary>
        public CTRecordset GetMatchingQualityControlTestIdsForItemCodeAndRevisionAndOperation(string token, int manufacturingOrderId, string itemCode, string revisionCode, string operationCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery(ManufacturingOrderTests + " AND T0.\"U_ItemCode\" = @p1 AND COALESCE(T0.\"U_RevCode\", '') = @p2 " +
                "AND (@p3 = '' OR T0.\"U_MnfOprCode\" = @p3) ORDER BY T0.\"DocEntry\"",
                manufacturingOrderId, itemCode ?? string.Empty, revisionCode ?? string.Empty, operationCode ?? string.Empty);
            return rs;
        }

        /// <summary>As GetMatchingQualityControlTestIds, of the tests of the operation (U_MnfOprCode).</summary>
        public CTRecordset GetMatchingQualityControlTestIdsForOperation(string token, int manufacturingOrderId, string operationCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery(ManufacturingOrderTests + " AND T0.\"U_MnfOprCode\" = @p1 ORDER BY T0.\"DocEntry\"", manufacturingOrderId, operationCode);
            return rs;
        }

        private const string ManufacturingOrderTests =
            "SELECT T0.\"DocEntry\" FROM \"@DORBEFEN_OQCT\" T0 WHERE T0.\"U_TransType\" = 'MO' AND T0.\"U_MnfOrder\" = @p0";
    }
}
