using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    // The simple production planning's queries (its transferer's reads). A judgement: an order is planned on the
    // days from its planned start to its planned end; a plan is keyed by its Code, its lines by that Code.
    public partial class BaseTechnologyQueries
    {
        /// <summary>The manufacturing orders (DORBEFEN_OMOR) planned on the day (yyyyMMdd): DocEntry, by DocEntry.</summary>
        public CTRecordset GetSimpleManufacturingOrderDocEntries(string token, string date)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_PlannedStartDate\" <= TO_DATE(@p0, 'YYYYMMDD') " +
                "AND \"U_PlannedEndDate\" >= TO_DATE(@p0, 'YYYYMMDD') ORDER BY \"DocEntry\"", date);
            return rs;
        }

        /// <summary>The simple production plans (DORBEFEN_OSPP) of the day (yyyyMMdd): Code.</summary>
        public CTRecordset GetSimpleProductionPlanningCodes(string token, string date)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Code\" FROM \"@DORBEFEN_OSPP\" WHERE \"U_SppDate\" = TO_DATE(@p0, 'YYYYMMDD') ORDER BY \"Code\"", date);
            return rs;
        }

        /// <summary>The operations the plan assigns (DORBEFEN_SPP1): the order's DocEntry, the operation code and the plan's date.</summary>
        public CTRecordset GetAssignedOperations(string token, string sppCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT T1.\"U_MorDocEntry\", T1.\"U_OprCode\", T0.\"U_SppDate\" FROM \"@DORBEFEN_OSPP\" T0 " +
                "JOIN \"@DORBEFEN_SPP1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"Code\" = @p0 ORDER BY T1.\"LineId\"", sppCode);
            return rs;
        }
    }
}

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

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    /// <summary>Queries on the manufacturing orders and their routings.</summary>
    public partial class BaseTechnologyQueries
    {
        /// <summary>The operations (U_OprCode) of the manufacturing order's routings, in line order.</summary>
        public CTRecordset GetManufacturingOrderOperations(string token, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_OprCode\" FROM \"@DORBEFEN_MOR12\" WHERE \"DocEntry\" = @p0 ORDER BY \"LineId\"", docEntry);
            return rs;
        }

        /// <summary>The manufacturing orders (DocEntry) of the series that make the item.</summary>
        public CTRecordset GetManufacturingOrderDocEntries(string token, int series, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"Series\" = @p0 AND \"U_ItemCode\" = @p1 ORDER BY \"DocEntry\"", series, itemCode);
            return rs;
        }

        /// <summary>The manufacturing orders (DocEntry) of the series that make the item and have routing operations.</summary>
        public CTRecordset GetManufacturingOrderOperationDocEntries(string token, int series, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT o.\"DocEntry\" FROM \"@DORBEFEN_OMOR\" o JOIN \"@DORBEFEN_MOR12\" r ON r.\"DocEntry\" = o.\"DocEntry\" " +
                "WHERE o.\"Series\" = @p0 AND o.\"U_ItemCode\" = @p1 ORDER BY o.\"DocEntry\"", series, itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>How many bills of materials (DORBEFEN_OBOM) the item heads, as the first (and only) field.</summary>
        public CTRecordset IsItemUsedInBillOfMaterialsHeader(string token, string itemCode)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT COUNT(*) AS \"Count\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" = @p0", itemCode);
            return rs;
        }
    }
}

// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.MenuEvents), which keeps a line made for an order.
namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>One row: how many manufacturing orders' sales order lines (DORBEFEN_MOR6) name the sales order's line.</summary>
        public CTRecordset IsSalesOrderAssignedToManufacturingOrder(string token, int docEntry, int docNum, int lineNum)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_MOR6\" WHERE \"U_DocEntry\" = @p0 AND \"U_DocNo\" = @p1 AND \"U_LineNo\" = @p2",
                docEntry, docNum.ToString(), lineNum);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>The numbering series of the manufacturing orders (NNM1 of DORBEFEN_ManufacOrd): Series, SeriesName, by series.</summary>
        public CTRecordset GetManufacturingOrderSeries(string token)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" = @p0 ORDER BY \"Series\"", "DORBEFEN_ManufacOrd");
            return rs;
        }
    }
}
