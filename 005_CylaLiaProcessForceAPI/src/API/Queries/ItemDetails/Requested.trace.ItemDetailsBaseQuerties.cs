using CylaLia.Core.DI.Database;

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
