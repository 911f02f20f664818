using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            private const string NoDuplicates = "SELECT 0 AS \"docEntry\", '' AS \"objectCode\", '' AS \"tableName\" FROM \"OUDO\" WHERE 1 = 0";

            /// <summary>
            /// The SQL that finds the documents whose line table (of a document object, with a
            /// U_LineNum field) holds a line number twice: docEntry, objectCode, tableName.
            /// </summary>
            public static string GetDuplicatedULineNumsObj(string token = "")
            {
                var parts = new List<string>();
                foreach (var table in GetLineTables(token))
                {
                    parts.Add("SELECT DISTINCT T0.\"DocEntry\" AS \"docEntry\", " + Literal(table.Key) + " AS \"objectCode\", " + Literal(table.Value[0]) + " AS \"tableName\" " +
                        "FROM \"@" + table.Value[0] + "\" T0 GROUP BY T0.\"DocEntry\", T0.\"U_LineNum\" HAVING COUNT(*) > 1");
                }
                return parts.Count == 0 ? NoDuplicates : string.Join(" UNION ALL ", parts);
            }

            /// <summary>
            /// As GetDuplicatedULineNumsObj, over the log tables of those line tables: a line number
            /// twice within one logged instance of a document.
            /// </summary>
            public static string GetDuplicatedULineNumsLogs(string token = "")
            {
                var parts = new List<string>();
                foreach (var table in GetLineTables(token))
                {
                    if (string.IsNullOrEmpty(table.Value[1]))
                        continue;
                    parts.Add("SELECT DISTINCT T0.\"DocEntry\" AS \"docEntry\", " + Literal(table.Key) + " AS \"objectCode\", " + Literal(table.Value[1]) + " AS \"tableName\" " +
                        "FROM \"@" + table.Value[1] + "\" T0 GROUP BY T0.\"DocEntry\", T0.\"LogInst\", T0.\"U_LineNum\" HAVING COUNT(*) > 1");
                }
                return parts.Count == 0 ? NoDuplicates : string.Join(" UNION ALL ", parts);
            }

            /// <summary>The line tables with a LineNum field of the document objects: (object code, [table, log table]) each.</summary>
            private static List<KeyValuePair<string, string[]>> GetLineTables(string token)
            {
                var tables = new List<KeyValuePair<string, string[]>>();
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T1.\"Code\", T1.\"TableName\", T1.\"LogName\" FROM \"OUDO\" T0 INNER JOIN \"UDO1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "INNER JOIN \"CUFD\" T2 ON T2.\"TableID\" = '@' || T1.\"TableName\" AND T2.\"AliasID\" = @p0 " +
                    "WHERE T0.\"TYPE\" = @p1 ORDER BY T1.\"Code\", T1.\"SonNum\"", "LineNum", "3");
                using (rs)
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        tables.Add(new KeyValuePair<string, string[]>((string)rs.Fields.Item("Code").Value,
                            new[] { (string)rs.Fields.Item("TableName").Value, (string)rs.Fields.Item("LogName").Value }));
                        rs.MoveNext();
                    }
                }
                return tables;
            }

            private static string Literal(string value)
            {
                return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
            }
        }
    }
}
