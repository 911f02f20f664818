using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>
        /// The item's stock per warehouse (OITW): WhsCode, InStock, Commited, Ordered and OnPick (0:
        /// no picking is kept here). Stock is kept per item, so every revision shows the item's stock.
        /// </summary>
        public CTRecordset GetWarehouseQuantitiesForItem(string token, string itemCode, string revision)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"WhsCode\", CAST(\"OnHand\" AS FLOAT) AS \"InStock\", CAST(\"IsCommited\" AS FLOAT) AS \"Commited\", " +
                "CAST(\"OnOrder\" AS FLOAT) AS \"Ordered\", CAST(0 AS FLOAT) AS \"OnPick\" FROM \"OITW\" WHERE \"ItemCode\" = @p0 ORDER BY \"WhsCode\"",
                itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    /// <summary>Queries of an item's item details (@DORBEFEN_OIDT) and its revisions (@DORBEFEN_IDT1).</summary>
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>The item's active revisions (status ACT) valid today; see the overload.</summary>
        public CTRecordset GetValidItemRevisions(string token, string itemCode)
        {
            return GetValidItemRevisions(token, itemCode, new List<string> { "ACT" });
        }

        /// <summary>
        /// The item's revisions (Code, Description) whose status is one of the given ones and whose
        /// validity (U_ValidFrom..U_ValidTo, either end open) covers today; the default revision
        /// first, then in line order.
        /// </summary>
        public CTRecordset GetValidItemRevisions(string token, string itemCode, List<string> availableStatuses)
        {
            var values = new List<object> { itemCode };
            values.AddRange(availableStatuses);
            string statuses = string.Join(", ", availableStatuses.Select((s, i) => "@p" + (i + 1)));
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T1.\"U_Code\" AS \"Code\", T1.\"U_Description\" AS \"Description\" FROM \"@DORBEFEN_OIDT\" T0 " +
                "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Status\" IN (" + statuses + ") " +
                "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= CURRENT_DATE) " +
                "AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= CURRENT_DATE) " +
                "ORDER BY CASE WHEN T1.\"U_Default\" = 'Y' THEN 0 ELSE 1 END, T1.\"LineId\"", values.ToArray());
            return rs;
        }

        /// <summary>The batch numbers (DistNumber) of the item received in the goods receipt (OIGN, object 59).</summary>
        public CTRecordset GetBatchDataGoodsReceipt(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OBTN", "DistNumber", 59, itemCode, docEntry);
        }

        /// <summary>The serial numbers (SysNumber) of the item received in the goods receipt (OIGN, object 59).</summary>
        public CTRecordset GetSerialDataGoodsReceipt(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OSRN", "SysNumber", 59, itemCode, docEntry);
        }

        /// <summary>The batch numbers (DistNumber) of the item received in the goods receipt PO (OPDN, object 20).</summary>
        public CTRecordset GetBatchData(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OBTN", "DistNumber", 20, itemCode, docEntry);
        }

        /// <summary>The serial numbers (SysNumber) of the item received in the goods receipt PO (OPDN, object 20).</summary>
        public CTRecordset GetSerialData(string token, string itemCode, int docEntry)
        {
            return GetDocumentNumbers(token, "OSRN", "SysNumber", 20, itemCode, docEntry);
        }

        // The batches (OBTN) or serials (OSRN) of the item that the document's inventory
        // transactions (OITL/ITL1) moved: one column, one row each.
        internal static CTRecordset GetDocumentNumbers(string token, string numbersTable, string column, int docType, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT T2.\"" + column + "\" FROM \"OITL\" T0 INNER JOIN \"ITL1\" T1 ON T1.\"LogEntry\" = T0.\"LogEntry\" " +
                "INNER JOIN \"" + numbersTable + "\" T2 ON T2.\"ItemCode\" = T1.\"ItemCode\" AND T2.\"SysNumber\" = T1.\"SysNumber\" " +
                "WHERE T0.\"DocType\" = @p0 AND T0.\"DocEntry\" = @p1 AND T0.\"ItemCode\" = @p2", docType, docEntry, itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>
        /// The manufacturing orders (DocEntry, DocNum) that use the item: as the order's item or in
        /// its items (MOR3), co-products (MOR1), phantoms (MOR2) or scrap (MOR4) lines, each order once.
        /// </summary>
        public CTRecordset GetListOfManufacturingOrderWhereItemIsUsed(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T0.\"DocEntry\", T0.\"DocNum\" FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"U_ItemCode\" = @p0 " +
                "OR T0.\"DocEntry\" IN (SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR3\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR1\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR2\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"DocEntry\" FROM \"@DORBEFEN_MOR4\" WHERE \"U_ItemCode\" = @p0) ORDER BY T0.\"DocEntry\"",
                itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>The batch numbers of the item picked on the pick receipt (its picked lines, @DORBEFEN_PRE2).</summary>
        public CTRecordset GetBatchDataPickReceipt(string token, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT \"U_BnDistNumber\" FROM \"@DORBEFEN_PRE2\" WHERE \"DocEntry\" = @p0 AND \"U_ItemCode\" = @p1 " +
                "AND IFNULL(\"U_BnDistNumber\", '') <> ''", docEntry, itemCode);
            return rs;
        }

        /// <summary>The serial numbers (system numbers) of the item picked on the pick receipt (its picked lines, @DORBEFEN_PRE2).</summary>
        public CTRecordset GetSerialDataPickReceipt(string token, string itemCode, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT DISTINCT \"U_SnSysNumber\" FROM \"@DORBEFEN_PRE2\" WHERE \"DocEntry\" = @p0 AND \"U_ItemCode\" = @p1 " +
                "AND IFNULL(\"U_SnSysNumber\", 0) <> 0", docEntry, itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        // The item details question dialog's revision update (its OK button): the revision picked in the
        // dialog goes onto the item's lines. A judgement, as no file says more: every line of the item
        // (components, co-products, scraps, phantoms) takes it; in manufacturing orders only the orders that
        // are not finished or closed.
        private static readonly string[] BillOfMaterialsLineTables = { "DORBEFEN_BOM1", "DORBEFEN_BOM3", "DORBEFEN_BOM4", "DORBEFEN_BOM5" };

        private static readonly string[] ManufacturingOrderLineTables = { "DORBEFEN_MOR3", "DORBEFEN_MOR1", "DORBEFEN_MOR4", "DORBEFEN_MOR2" };

        /// <summary>Puts the revision on the item's lines of every bill of materials.</summary>
        public CTRecordset UpdateBillOfMaterials(string token, string itemCode, string revision)
        {
            var rs = new CTRecordset(token);
            foreach (string table in BillOfMaterialsLineTables)
            {
                rs.DoQuery("UPDATE \"@" + table + "\" SET \"U_Revision\" = @p1 WHERE \"U_ItemCode\" = @p0", itemCode, revision);
            }
            return rs;
        }

        /// <summary>Puts the revision on the item's lines of the manufacturing orders not finished or closed.</summary>
        public CTRecordset UpdateManufacturingOrders(string token, string itemCode, string revision)
        {
            var rs = new CTRecordset(token);
            foreach (string table in ManufacturingOrderLineTables)
            {
                rs.DoQuery("UPDATE \"@" + table + "\" SET \"U_Revision\" = @p1 WHERE \"U_ItemCode\" = @p0 AND \"DocEntry\" IN " +
                    "(SELECT \"DocEntry\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_Status\" NOT IN ('FI', 'CL'))", itemCode, revision);
            }
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>
        /// The bills of materials (Code) that use the item: as the bill's item or in its items (BOM1),
        /// co-products (BOM3), scrap (BOM4) or phantoms (BOM5) lines, each bill once.
        /// </summary>
        public CTRecordset GetListOfBillOfMaterialsWhereItemIsUsed(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OBOM\" T0 WHERE T0.\"U_ItemCode\" = @p0 " +
                "OR T0.\"Code\" IN (SELECT \"Code\" FROM \"@DORBEFEN_BOM1\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"Code\" FROM \"@DORBEFEN_BOM3\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"Code\" FROM \"@DORBEFEN_BOM4\" WHERE \"U_ItemCode\" = @p0 " +
                "UNION SELECT \"Code\" FROM \"@DORBEFEN_BOM5\" WHERE \"U_ItemCode\" = @p0) ORDER BY T0.\"Code\"",
                itemCode);
            return rs;
        }

        /// <summary>
        /// One row (the item's item details Code) when the item takes its costing from its item group
        /// (U_InhCstTpFromItmGrp "Y") and its item details' costing (default cost type, cost price list,
        /// price mode) is no longer its group's (OITB): the item was moved to another group. No row
        /// otherwise.
        /// </summary>
        public CTRecordset DetectItemGroupChange(string token, string itemCode)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT T0.\"Code\" FROM \"@DORBEFEN_OIDT\" T0 INNER JOIN \"OITM\" T1 ON T1.\"ItemCode\" = T0.\"U_ItemCode\" " +
                "INNER JOIN \"OITB\" T2 ON T2.\"ItmsGrpCod\" = T1.\"ItmsGrpCod\" WHERE T0.\"U_ItemCode\" = @p0 AND T0.\"U_InhCstTpFromItmGrp\" = 'Y' " +
                "AND (COALESCE(T0.\"U_DfltCostType\", '') <> COALESCE(T2.\"U_DfltCostType\", '') " +
                "OR COALESCE(CAST(T0.\"U_DfltCostPriceList\" AS VARCHAR(20)), '') <> COALESCE(CAST(T2.\"U_DfltCostPriceList\" AS VARCHAR(20)), '') " +
                "OR COALESCE(T0.\"U_DfltPrMod\", '') <> COALESCE(T2.\"U_DfltPrMod\", ''))",
                itemCode);
            return rs;
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries.ItemDetails
{
    public partial class ItemDetailsBaseQuerties
    {
        /// <summary>
        /// The batch's trace: every link (a batch issued into a manufacturing order and a batch
        /// received from that order) reached from the batch forward (what was made from it) and
        /// backward (what it was made from), over all levels. Each row is one link: its "from" and
        /// "to" item, batch system number, quantity (issued into / received from the orders),
        /// the item's inventory unit and procurement method (FromType/ToType: B buy, M make) and
        /// the batch's revision description.
        /// </summary>
        public CTRecordset GetBatchTrace(string token, string itemCode, string sysNumber)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("WITH RECURSIVE " + BatchTraceEdgesSql + ", " +
                "\"Fwd\" AS (SELECT E.* FROM \"Edge\" E WHERE E.\"FromItemCode\" = @p1 AND E.\"FromSysNum\" = @p2 " +
                "UNION SELECT E.* FROM \"Edge\" E INNER JOIN \"Fwd\" F ON E.\"FromItemCode\" = F.\"ToItemCode\" AND E.\"FromSysNum\" = F.\"ToSysNum\"), " +
                "\"Bwd\" AS (SELECT E.* FROM \"Edge\" E WHERE E.\"ToItemCode\" = @p1 AND E.\"ToSysNum\" = @p2 " +
                "UNION SELECT E.* FROM \"Edge\" E INNER JOIN \"Bwd\" B ON E.\"ToItemCode\" = B.\"FromItemCode\" AND E.\"ToSysNum\" = B.\"FromSysNum\") " +
                "SELECT T.\"FromItemCode\", T.\"FromSysNum\", T.\"FromQty\", FI.\"InvntryUom\" AS \"FromUoM\", FI.\"PrcrmntMtd\" AS \"FromType\", FB.\"U_RevisionDesc\" AS \"FromItemRevisionDesc\", " +
                "T.\"ToItemCode\", T.\"ToSysNum\", T.\"ToQty\", TI.\"InvntryUom\" AS \"ToUoM\", TI.\"PrcrmntMtd\" AS \"ToType\", TB.\"U_RevisionDesc\" AS \"ToItemRevisionDesc\" " +
                "FROM (SELECT * FROM \"Fwd\" UNION SELECT * FROM \"Bwd\") T " +
                "LEFT JOIN \"OITM\" FI ON FI.\"ItemCode\" = T.\"FromItemCode\" LEFT JOIN \"OITM\" TI ON TI.\"ItemCode\" = T.\"ToItemCode\" " +
                "LEFT JOIN \"OBTN\" FB ON FB.\"ItemCode\" = T.\"FromItemCode\" AND FB.\"SysNumber\" = T.\"FromSysNum\" " +
                "LEFT JOIN \"OBTN\" TB ON TB.\"ItemCode\" = T.\"ToItemCode\" AND TB.\"SysNumber\" = T.\"ToSysNum\" " +
                "ORDER BY T.\"FromItemCode\", T.\"FromSysNum\", T.\"ToItemCode\", T.\"ToSysNum\"",
                ManufacturingOrderObject, itemCode, sysNumber);
            return rs;
        }

        // The object code the goods issue and goods receipt lines name in U_BaseType when they
        // issue into or receive from a manufacturing order (U_BaseEntry its DocEntry).
        internal const string ManufacturingOrderObject = "DORBEFEN_ManufacOrd";

        // The links between batches, as the CTE "Edge" (FromItemCode, FromSysNum, FromQty,
        // ToItemCode, ToSysNum, ToQty) over @p0, the order's object code: a batch's quantity issued
        // (goods issue, 60) into an order, joined with each batch received (goods receipt, 59) from
        // it, both read from the inventory transaction log (OITL/ITL1) of the lines naming the order.
        internal const string BatchTraceEdgesSql =
            "\"Move\" AS (SELECT T0.\"DocType\", L.\"U_BaseEntry\" AS \"MorEntry\", T1.\"ItemCode\", T1.\"SysNumber\", ABS(T1.\"Quantity\") AS \"Qty\" " +
            "FROM \"OITL\" T0 INNER JOIN \"ITL1\" T1 ON T1.\"LogEntry\" = T0.\"LogEntry\" " +
            "INNER JOIN (SELECT 60 AS \"DocType\", \"DocEntry\", \"LineNum\", \"U_BaseType\", \"U_BaseEntry\" FROM \"IGE1\" " +
            "UNION ALL SELECT 59, \"DocEntry\", \"LineNum\", \"U_BaseType\", \"U_BaseEntry\" FROM \"IGN1\") L " +
            "ON L.\"DocType\" = T0.\"DocType\" AND L.\"DocEntry\" = T0.\"DocEntry\" AND L.\"LineNum\" = T0.\"DocLine\" WHERE L.\"U_BaseType\" = @p0), " +
            "\"Edge\" AS (SELECT I.\"ItemCode\" AS \"FromItemCode\", I.\"SysNumber\" AS \"FromSysNum\", SUM(I.\"Qty\") AS \"FromQty\", " +
            "R.\"ItemCode\" AS \"ToItemCode\", R.\"SysNumber\" AS \"ToSysNum\", SUM(R.\"Qty\") AS \"ToQty\" " +
            "FROM (SELECT \"MorEntry\", \"ItemCode\", \"SysNumber\", SUM(\"Qty\") AS \"Qty\" FROM \"Move\" WHERE \"DocType\" = 60 GROUP BY \"MorEntry\", \"ItemCode\", \"SysNumber\") I " +
            "INNER JOIN (SELECT \"MorEntry\", \"ItemCode\", \"SysNumber\", SUM(\"Qty\") AS \"Qty\" FROM \"Move\" WHERE \"DocType\" = 59 GROUP BY \"MorEntry\", \"ItemCode\", \"SysNumber\") R " +
            "ON R.\"MorEntry\" = I.\"MorEntry\" GROUP BY I.\"ItemCode\", I.\"SysNumber\", R.\"ItemCode\", R.\"SysNumber\")";
    }
}
