using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// The co-product and scrap lines that the manufacturing order's operations (their line numbers in
            /// DORBEFEN_MOR12) give out, as the operation binding keeps them (DORBEFEN_MOR14): the component's type
            /// (Type: CP, SC) and its line number in its own table (U_LineNum, the binding's U_BaseLine).
            /// </summary>
            public static CTRecordset GetReceiptItemsFromOperations(string token, int morEntry, IEnumerable<int> operationLines)
            {
                return OperationComponents(token, morEntry, operationLines, "'CP', 'SC'");
            }

            /// <summary>The item lines (type IT) that the manufacturing order's operations take in, as above (U_LineNum).</summary>
            public static CTRecordset GetIssueItemsFromOperations(string token, int morEntry, IEnumerable<int> operationLines)
            {
                return OperationComponents(token, morEntry, operationLines, "'IT'");
            }

            private static CTRecordset OperationComponents(string token, int morEntry, IEnumerable<int> operationLines, string types)
            {
                var rs = new CTRecordset(token);
                List<object> parameters = new List<object> { morEntry };
                parameters.AddRange(operationLines.Distinct().Cast<object>());
                string lines = string.Join(", ", parameters.Skip(1).Select((p, i) => "@p" + (i + 1)));
                rs.DoQuery(
                    "SELECT DISTINCT T1.\"U_ItemType\" AS \"Type\", CAST(T1.\"U_BaseLine\" AS INTEGER) AS \"U_LineNum\" " +
                    "FROM \"@DORBEFEN_MOR12\" T0 INNER JOIN \"@DORBEFEN_MOR14\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_RtgOprCode\" = T0.\"U_RtgOprCode\" " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_LineNum\" IN (" + (lines.Length == 0 ? "NULL" : lines) + ") AND T1.\"U_ItemType\" IN (" + types + ")",
                    parameters.ToArray());
                return rs;
            }
        }
    }
}
