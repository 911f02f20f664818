using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>
        /// The quality control tests (DocEntry) made for the manufacturing order (U_MnfOrder): its
        /// final good and raw material tests (U_TransType MN) and its operation tests (MO).
        /// </summary>
        public CTRecordset GetMatchingQualityControlTestIds(string token, int manufacturingOrderId)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery(ManufacturingOrderTests + " AND T0.\"U_TransType\" IN ('MN', 'MO') ORDER BY T0.\"DocEntry\"", manufacturingOrderId);
            return rs;
        }

        /// <summary>
        /// As GetMatchingQualityControlTestIds, of the tests of the item and revision: with no
        /// operation code its final good or raw material tests (MN), else the tests of that
        /// operation (MO, U_MnfOprCode).
        /// </summary>
        public CTRecordset GetMatchingQualityControlTestIdsForItemCodeAndRevisionAndOperation(string token, int manufacturingOrderId, string itemCode, string revisionCode, string operationCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery(ManufacturingOrderTests + " AND T0.\"U_ItemCode\" = @p1 AND COALESCE(T0.\"U_RevCode\", '') = @p2 " +
                "AND (@p3 = '' AND T0.\"U_TransType\" = 'MN' OR T0.\"U_TransType\" = 'MO' AND T0.\"U_MnfOprCode\" = @p3) ORDER BY T0.\"DocEntry\"",
                manufacturingOrderId, itemCode ?? string.Empty, revisionCode ?? string.Empty, operationCode ?? string.Empty);
            return rs;
        }

        /// <summary>As GetMatchingQualityControlTestIds, of the tests of the operation (MO, U_MnfOprCode).</summary>
        public CTRecordset GetMatchingQualityControlTestIdsForOperation(string token, int manufacturingOrderId, string operationCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery(ManufacturingOrderTests + " AND T0.\"U_TransType\" = 'MO' AND T0.\"U_MnfOprCode\" = @p1 ORDER BY T0.\"DocEntry\"", manufacturingOrderId, operationCode);
            return rs;
        }

        // The transaction types as the MO screen's QC test menus store and list them (MNFG and MNRM
        // stored as MN; the order's whole list is MN and MO).
        private const string ManufacturingOrderTests =
            "SELECT T0.\"DocEntry\" FROM \"@DORBEFEN_OQCT\" T0 WHERE T0.\"U_MnfOrder\" = @p0";
    }
}
