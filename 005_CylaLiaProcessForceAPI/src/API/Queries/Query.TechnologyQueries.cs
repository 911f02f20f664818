using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries on the technology of items: bills of materials, routings, operations.</summary>
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The routings (U_RtgCode, first column) of the bill of materials of the item revision.
            /// </summary>
            public static CTRecordset GetAvalibleRouting(string token, string itemCode, string revision)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_RtgCode\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"@DORBEFEN_BOM11\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T1.\"LineId\"",
                    itemCode, revision);
                return rs;
            }

            /// <summary>The operations with the codes given: code (U_OprCode) and name (U_OprName).</summary>
            public static CTRecordset GetRoutingOperationNames(string token, IEnumerable<string> oprCodes)
            {
                List<string> codes = oprCodes.ToList();
                var parameters = string.Join(", ", codes.Select((c, i) => "@p" + i));
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"U_OprCode\", T0.\"U_OprName\" FROM \"@DORBEFEN_OOPR\" T0 WHERE T0.\"U_OprCode\" IN (" + parameters + ")", codes.Cast<object>().ToArray());
                return rs;
            }

            /// <summary>The words (U_WordCode) a resource property may take (its lines in DORBEFEN_PRR1).</summary>
            public static CTRecordset GetResourcePropertyWordsCodes(string token, string prpCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_WordCode\" FROM \"@DORBEFEN_OPRR\" T0 INNER JOIN \"@DORBEFEN_PRR1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_RscPrpCode\" = @p0 ORDER BY T1.\"LineId\"",
                    prpCode);
                return rs;
            }

            /// <summary>The words (U_WordCode) an operation input/output property may take (its lines in DORBEFEN_IOP1).</summary>
            public static CTRecordset GetOperationIOPropertyWordsCodes(string token, string prpCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_WordCode\" FROM \"@DORBEFEN_OIOP\" T0 INNER JOIN \"@DORBEFEN_IOP1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_PrpCode\" = @p0 ORDER BY T1.\"LineId\"",
                    prpCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The resources of a bill of materials' routing operation (DORBEFEN_BOM16) of the given
            /// resource type, with their times and rates (numbers as the DI gives them, double): Code (the bill's), U_LineNum, U_RscCode,
            /// U_RscType, U_HasCycles, U_CycleCap, U_NrOfResources, the four rates and times, and
            /// AltTOOL, the tool line of the same operation that names the resource as its machine.
            /// </summary>
            public static CTRecordset GetAlternativeResourcesGant(string token, string bomCode, string revCode, int rtgOprCode, string rtgCode, string oprCode, string rscType)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"Code\", T0.\"U_LineNum\", T0.\"U_RscCode\", T0.\"U_RscType\", T0.\"U_HasCycles\", CAST(T0.\"U_CycleCap\" AS FLOAT) AS \"U_CycleCap\", T0.\"U_NrOfResources\", " +
                    "T0.\"U_QueueRate\", T0.\"U_SetupRate\", T0.\"U_RunRate\", T0.\"U_StockRate\", CAST(T0.\"U_QueueTime\" AS FLOAT) AS \"U_QueueTime\", CAST(T0.\"U_SetupTime\" AS FLOAT) AS \"U_SetupTime\", CAST(T0.\"U_RunTime\" AS FLOAT) AS \"U_RunTime\", CAST(T0.\"U_StockTime\" AS FLOAT) AS \"U_StockTime\", " +
                    "(SELECT MAX(T1.\"U_RscCode\") FROM \"@DORBEFEN_BOM16\" T1 WHERE T1.\"U_BomCode\" = T0.\"U_BomCode\" AND T1.\"U_RevCode\" = T0.\"U_RevCode\" " +
                    "AND T1.\"U_RtgCode\" = T0.\"U_RtgCode\" AND T1.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" AND T1.\"U_RscType\" = 'T' AND T1.\"U_MachineCode\" = T0.\"U_RscCode\") AS \"AltTOOL\" " +
                    "FROM \"@DORBEFEN_BOM16\" T0 WHERE T0.\"U_BomCode\" = @p0 AND T0.\"U_RevCode\" = @p1 AND T0.\"U_RtgOprCode\" = @p2 " +
                    "AND T0.\"U_RtgCode\" = @p3 AND T0.\"U_OprCode\" = @p4 AND T0.\"U_RscType\" = @p5 ORDER BY T0.\"U_LineNum\"",
                    bomCode, revCode, rtgOprCode, rtgCode, oprCode, rscType);
                return rs;
            }

            /// <summary>
            /// The resources of an operation (DORBEFEN_OPR2) with their times and rates: U_RscCode,
            /// U_RscType, U_HasCycles, U_CycleCap, the four rates and times.
            /// </summary>
            public static CTRecordset GetAlternativeResourcesFromOperationsGant(string token, string oprCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_RscCode\", T0.\"U_RscType\", T0.\"U_HasCycles\", CAST(T0.\"U_CycleCap\" AS FLOAT) AS \"U_CycleCap\", T0.\"U_QueueRate\", T0.\"U_SetupRate\", T0.\"U_RunRate\", " +
                    "T0.\"U_StockRate\", CAST(T0.\"U_QueueTime\" AS FLOAT) AS \"U_QueueTime\", CAST(T0.\"U_SetupTime\" AS FLOAT) AS \"U_SetupTime\", CAST(T0.\"U_RunTime\" AS FLOAT) AS \"U_RunTime\", CAST(T0.\"U_StockTime\" AS FLOAT) AS \"U_StockTime\" " +
                    "FROM \"@DORBEFEN_OPR2\" T0 WHERE T0.\"U_OprCode\" = @p0 ORDER BY T0.\"U_LineNum\"",
                    oprCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The time booked on the manufacturing orders' resource lines by the operation time
            /// recordings (DORBEFEN_OTR1), per order, line, resource and time type: the seconds
            /// (first column), DocEntry, U_LineNum, U_RscCode, U_TimeType.
            /// </summary>
            public static CTRecordset GetWholeCompleatedTime(string token, IEnumerable<int> docentrys)
            {
                var rs = new CTRecordset(token);
                List<int> entries = docentrys.Distinct().ToList();
                if (entries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", entries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT CAST(SUM(COALESCE(T0.\"U_WorkingHours\", 0)) AS FLOAT) AS \"Seconds\", T0.\"U_BaseEntry\" AS \"DocEntry\", " +
                    "T0.\"U_BaseLineNum\" AS \"U_LineNum\", T0.\"U_RscCode\", T0.\"U_TimeType\" FROM \"@DORBEFEN_OTR1\" T0 " +
                    "WHERE T0.\"U_BaseEntry\" IN (" + parameters + ") " +
                    "GROUP BY T0.\"U_BaseEntry\", T0.\"U_BaseLineNum\", T0.\"U_RscCode\", T0.\"U_TimeType\"",
                    entries.Cast<object>().ToArray());
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>The words (U_WordCode) an operation property may take (its lines in DORBEFEN_PRO1).</summary>
            public static CTRecordset GetOperationPropertyWordsCodes(string token = "", string prpCode = "")
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_WordCode\" FROM \"@DORBEFEN_OPRO\" T0 INNER JOIN \"@DORBEFEN_PRO1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T0.\"U_OprPrpCode\" = @p0 ORDER BY T1.\"LineId\"",
                    prpCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The items (ItemCode) the manufacturing orders make: each order's header item and the
            /// items of its co-product (DORBEFEN_MOR1) and scrap (DORBEFEN_MOR4) lines, each once.
            /// </summary>
            public static CTRecordset GetItemCodesForSalesOrdersForMORs(string token, List<int> docEntries)
            {
                var rs = new CTRecordset(token);
                if (docEntries == null || docEntries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", docEntries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT T0.\"U_ItemCode\" AS \"ItemCode\" FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"DocEntry\" IN (" + parameters + ") " +
                    "UNION SELECT T1.\"U_ItemCode\" FROM \"@DORBEFEN_MOR1\" T1 WHERE T1.\"DocEntry\" IN (" + parameters + ") AND COALESCE(T1.\"U_ItemCode\", '') <> '' " +
                    "UNION SELECT T2.\"U_ItemCode\" FROM \"@DORBEFEN_MOR4\" T2 WHERE T2.\"DocEntry\" IN (" + parameters + ") AND COALESCE(T2.\"U_ItemCode\", '') <> ''",
                    docEntries.Cast<object>().ToArray());
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The operations of the routings of the bill of materials of the item revision, each once:
            /// code (U_OprCode, first column) and name (U_OprName).
            /// </summary>
            public static CTRecordset GetItemRevisionOperations(string token, string itemCode, string revision)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT DISTINCT T1.\"U_OprCode\", T2.\"U_OprName\" FROM \"@DORBEFEN_OBOM\" T0 " +
                    "INNER JOIN \"@DORBEFEN_BOM12\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "INNER JOIN \"@DORBEFEN_OOPR\" T2 ON T2.\"U_OprCode\" = T1.\"U_OprCode\" " +
                    "WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_Revision\" = @p1 ORDER BY T1.\"U_OprCode\"",
                    itemCode, revision);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The operation and resource (U_OprCode, U_RscCode) of a manufacturing order's resource
            /// line: the order's DORBEFEN_MOR16 row of the line number given (as the quantity
            /// registrations' U_BaseLine names it).
            /// </summary>
            public static CTRecordset GetOperationAndResourceCodes(string token, int docEntry, int lineNum)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_OprCode\", T0.\"U_RscCode\" FROM \"@DORBEFEN_MOR16\" T0 WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_LineNum\" = @p1",
                    docEntry, lineNum);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The line numbers (U_LineNum, first column) of the manufacturing order's operation resource lines
            /// (@DORBEFEN_MOR16) that belong to the same routing operation as its resource line lineNum, that one included.
            /// </summary>
            public static CTRecordset GetLineNumsForOperation(string token, int docEntry, int lineNum)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T1.\"U_LineNum\" FROM \"@DORBEFEN_MOR16\" T0 " +
                    "INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_LineNum\" = @p1 ORDER BY T1.\"U_LineNum\"",
                    docEntry, lineNum);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The SQL text of the orders the manufacturing order can be made for (the parent order selector's
            /// columns): DocEntry, DocNum, U_ItemCode, U_Quantity, U_ParentMorDocNum, U_ParentMorDocEntry, U_Status.
            /// </summary>
            // A judgement: a parent is another order not finished or closed that has the order's item on its item lines.
            public static string GetAvailableParentMors(int docEntry, string itemCode)
            {
                var query = new QueryManager
                {
                    CommandText = "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_ItemCode\", T0.\"U_Quantity\", T0.\"U_ParentMorDocNum\", T0.\"U_ParentMorDocEntry\", T0.\"U_Status\" " +
                                  "FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"DocEntry\" <> @DocEntry AND T0.\"U_Status\" NOT IN ('FI', 'CL') " +
                                  "AND EXISTS (SELECT 1 FROM \"@DORBEFEN_MOR3\" T1 WHERE T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_ItemCode\" = @ItemCode) ORDER BY T0.\"DocNum\""
                };
                query.AddParameter("DocEntry", docEntry);
                query.AddParameter("ItemCode", itemCode ?? string.Empty);
                return query.GetPreparedSQL();
            }

            /// <summary>The codes of the phantom bills of materials: the bills of items marked phantom (OITM.Phantom).</summary>
            public static List<string> GetCodesForBomPhantoms(string token)
            {
                var codes = new List<string>();
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" WHERE T1.\"Phantom\" = 'Y'");
                    for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                        codes.Add(rs.Fields.Item("Code").Value.ToString());
                }
                return codes;
            }

            /// <summary>
            /// The SQL text of the open sales order lines of the items the orders given make (GetItemCodesForSalesOrdersForMORs),
            /// ending in its WHERE clause (callers add conditions on the sales order t0): DocEntry, DocNum, LineNum, ItemCode,
            /// Dscription, Quantity, InvQty, WhsCode and Line (the line's visual number), as the order screen's sales order lines take them.
            /// </summary>
            public static string GetAvailableSalesOrdersForMORs(List<int> mors)
            {
                var query = new QueryManager();
                var names = new List<string>();
                using (CTRecordset items = GetItemCodesForSalesOrdersForMORs(string.Empty, mors))
                    for (; !items.EoF; items.MoveNext())
                    {
                        query.AddParameter("I" + names.Count, items.Fields.Item("ItemCode").Value.ToString());
                        names.Add("@I" + names.Count);
                    }
                query.CommandText = "SELECT t0.\"DocEntry\", t0.\"DocNum\", t1.\"LineNum\", t1.\"ItemCode\", t1.\"Dscription\", t1.\"Quantity\", t1.\"InvQty\", t1.\"WhsCode\", t1.\"VisOrder\" + 1 AS \"Line\" " +
                                    "FROM \"ORDR\" t0 INNER JOIN \"RDR1\" t1 ON t1.\"DocEntry\" = t0.\"DocEntry\" WHERE t0.\"DocStatus\" = 'O' AND t1.\"LineStatus\" = 'O' AND t1.\"ItemCode\" IN (" +
                                    (names.Count == 0 ? "NULL" : string.Join(", ", names)) + ")";
                return query.GetPreparedSQL();
            }

            /// <summary>The resources of a bill of materials' routing operation of every resource type (the order screen's resource lists).</summary>
            public static CTRecordset GetAlternativeResourcesGant(string token, string bomCode, string revCode, int rtgOprCode, string rtgCode, string oprCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"U_RscCode\", T0.\"U_RscType\" FROM \"@DORBEFEN_BOM16\" T0 WHERE T0.\"U_BomCode\" = @p0 AND T0.\"U_RevCode\" = @p1 " +
                    "AND T0.\"U_RtgOprCode\" = @p2 AND T0.\"U_RtgCode\" = @p3 AND T0.\"U_OprCode\" = @p4 ORDER BY T0.\"U_LineNum\"",
                    bomCode, revCode, rtgOprCode, rtgCode, oprCode);
                return rs;
            }
        }
    }
}

// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.MenuEvents).
namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The manufacturing orders (DocEntry) made for the sales order's line (their lines of DORBEFEN_MOR6: U_DocEntry,
            /// U_LineNo) that make the line's item in its revision, each once.
            /// </summary>
            public static CTRecordset GetRelatedMorToSalesOrder(string token, int docEntry, string itemCode, string revision, int lineNum)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT DISTINCT T0.\"DocEntry\" FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_MOR6\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
                    "WHERE T1.\"U_DocEntry\" = @p0 AND T1.\"U_LineNo\" = @p1 AND T0.\"U_ItemCode\" = @p2 AND COALESCE(T0.\"U_Revision\", '') = @p3 ORDER BY T0.\"DocEntry\"",
                    docEntry, lineNum, itemCode, revision ?? string.Empty);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The bills of materials (U_ItemCode, U_Revision) with a component line that has a
            /// result but a batch result of zero.
            /// </summary>
            public static CTRecordset GetPotentialProblematicBoms(string token = "")
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT DISTINCT T0.\"U_ItemCode\", T0.\"U_Revision\" FROM \"@DORBEFEN_OBOM\" T0 " +
                    "INNER JOIN \"@DORBEFEN_BOM1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE COALESCE(T1.\"U_BatchResult\", 0) = 0 AND COALESCE(T1.\"U_Result\", 0) <> 0 ORDER BY T0.\"U_ItemCode\", T0.\"U_Revision\"");
                return rs;
            }
        }
    }
}
