using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;

namespace CylaLia.ProcessForce.API.Tools.ManufacturingOrderTools
{
    /// <summary>The documents posted for a manufacturing order.</summary>
    public static partial class DocumentsTools
    {
        /// <summary>
        /// The order's linked document lines: its goods issue lines (IGE1, type 60) and journal lines (JDT1,
        /// type 30), which carry the order in the fields 001 gives them (U_DocEntry, U_MOREntry). The line an
        /// adjustment adjusts is its base (U_BaseType, U_BaseEntry, U_BaseLine), where 001's upgrade that
        /// dropped the order's documents table (MOR5) put it.
        /// </summary>
        // A judgement: goods receipt lines (IGN1) carry no order field in 001, so only those that adjust (reverse) one of the
        // order's goods issue lines are among them, through their base.
        public static List<DocumentsRecord> GetLinkedDocumentsCollection(string token, int docEntry)
        {
            var result = new List<DocumentsRecord>();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T.\"DocEntry\" AS \"OperEntry\", '60' AS \"OperType\", T.\"LineNum\" AS \"OperLine\", " +
                    "T.\"U_BaseEntry\", T.\"U_BaseType\", T.\"U_BaseLine\" FROM \"IGE1\" T WHERE T.\"U_DocEntry\" = @p0 " +
                    "UNION ALL SELECT T.\"TransId\", '30', T.\"Line_ID\", T.\"U_BaseEntry\", T.\"U_BaseType\", T.\"U_BaseLine\" " +
                    "FROM \"JDT1\" T WHERE T.\"U_MOREntry\" = @p1 " +
                    "UNION ALL SELECT R.\"DocEntry\", '59', R.\"LineNum\", R.\"U_BaseEntry\", R.\"U_BaseType\", R.\"U_BaseLine\" FROM \"IGN1\" R JOIN \"IGE1\" T " +
                    "ON R.\"U_BaseType\" = '60' AND R.\"U_BaseEntry\" = T.\"DocEntry\" AND R.\"U_BaseLine\" = T.\"LineNum\" WHERE T.\"U_DocEntry\" = @p2",
                    Convert.ToString(docEntry), docEntry, Convert.ToString(docEntry));
                while (!rs.EoF)
                {
                    result.Add(new DocumentsRecord
                    {
                        DocEntry = docEntry,
                        OperationEntry = Convert.ToInt32(rs.Fields.Item("OperEntry").Value ?? 0),
                        OperationType = Convert.ToString(rs.Fields.Item("OperType").Value),
                        OperationLine = Convert.ToInt32(rs.Fields.Item("OperLine").Value ?? 0),
                        AdjustOperationEntry = Convert.ToInt32(rs.Fields.Item("U_BaseEntry").Value ?? 0),
                        AdjustOperationType = Convert.ToString(rs.Fields.Item("U_BaseType").Value),
                        AdjustOperationLine = Convert.ToInt32(rs.Fields.Item("U_BaseLine").Value ?? 0)
                    });
                    rs.MoveNext();
                }
            }
            return result;
        }
    }
}
