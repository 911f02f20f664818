using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The stock postings an adjustment of one of the order's document lines must correct: the inventory
            /// log lines (OITL) of the document line (its object type, entry and line), each with its item,
            /// warehouse, quantity and the document's object type as U_OperType; by log entry. The order
            /// (docEntry) owns the line already and does not narrow it further.
            /// </summary>
            public static CTRecordset GetFifoLayersForCorrection(string token, int docEntry, string objType, int operEntry, int operLine)
            {
                int type;
                int.TryParse(objType, out type);
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"LogEntry\", CAST(T0.\"DocType\" AS VARCHAR(20)) AS \"U_OperType\", T0.\"DocEntry\", T0.\"DocLine\", " +
                    "T0.\"ItemCode\", T0.\"LocCode\", T0.\"DocQty\" FROM \"OITL\" T0 " +
                    "WHERE T0.\"DocType\" = @p0 AND T0.\"DocEntry\" = @p1 AND T0.\"DocLine\" = @p2 ORDER BY T0.\"LogEntry\"",
                    type, operEntry, operLine);
                return rs;
            }
        }
    }
}
