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
            /// The manually issued item lines (U_LineNum of @DORBEFEN_MOR3, issue type M) of the order that
            /// its operation lines given (U_LineNum of @DORBEFEN_MOR12) take in: the operations' input lines
            /// (@DORBEFEN_MOR14, direction I, item type IT) name them as their base line.
            /// </summary>
            public static CTRecordset GetIssueItemsFromOperations(string token, int docEntry, List<int> operationLines)
            {
                var names = operationLines.Select((line, i) => "@L" + i).ToList();
                var query = new QueryManager
                {
                    CommandText = "SELECT DISTINCT T4.\"U_LineNum\" FROM \"@DORBEFEN_MOR12\" T0 " +
                                  "INNER JOIN \"@DORBEFEN_MOR14\" T3 ON T0.\"DocEntry\" = T3.\"DocEntry\" AND T0.\"U_OprCode\" = T3.\"U_OprCode\" AND T3.\"U_Direction\" = 'I' AND T0.\"U_RtgOprCode\" = T3.\"U_RtgOprCode\" " +
                                  "INNER JOIN \"@DORBEFEN_MOR3\" T4 ON T0.\"DocEntry\" = T4.\"DocEntry\" AND T3.\"U_ItemType\" = 'IT' AND T3.\"U_BaseLine\" = T4.\"U_LineNum\" AND T3.\"U_ItemCode\" = T4.\"U_ItemCode\" " +
                                  "WHERE T0.\"DocEntry\" = @DocEntry AND T4.\"U_IssueType\" = 'M' AND T0.\"U_LineNum\" IN (" + (names.Count == 0 ? "NULL" : string.Join(", ", names)) + ") " +
                                  "ORDER BY T4.\"U_LineNum\""
                };
                query.AddParameter("DocEntry", docEntry);
                for (int i = 0; i < operationLines.Count; i++)
                    query.AddParameter("L" + i, operationLines[i]);
                return query.Execute(token);
            }
        }
    }
}
