/*
 * Warns about user-defined fields on the same table whose aliases share their first 18 characters
 * but differ in full. Run picks a query that matches the database type and reads each matching
 * pair from the recordset. It drops pairs where both aliases are in an exclusion list and reports
 * the rest as failure details.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class LongUDFTest : CustomHealthCheckTest
    {
        /// <summary>
        /// A pair is skipped only when both of its aliases appear here, so a pair with just one
        /// listed alias is still reported.
        /// </summary>
        private List<string> excludedUDFs = new List<string> { "MORStatusToCreateQCTestDocument", "MORStatusToCreateQCTestDocumentForOperations", "RecommendationStartTime","RecommendationStartDate", "IsExtraRecommendation", "IsExtraRecommendationBOM" };
        public override TestData Run()
        {
            TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_LongUDFTest"), TestType.Warning, string.Empty, "", "");

            QueryManager qm = new QueryManager();
            //Suffix is added automatically by system after 18th character
            if (Core.Connection.ConnectionHolder.DbType == Core.Connection.DatabaseType.dst_HANADB)
            {
                // The HANA branch uses LENGTH and the other branch uses LEN, and the queries are
                // otherwise the same. The FieldID condition t0 < t1 lists each pair once, so
                // fields 3 and 7 yield only (3, 7).
                qm.CommandText = @"SELECT DISTINCT t0.""TableID"", t0.""AliasID"" ""Alias1"", t1.""AliasID"" ""Alias2"" FROM ""CUFD"" t0 INNER JOIN ""CUFD"" t1 on SUBSTRING(t0.""AliasID"", 1, 18) = SUBSTRING(t1.""AliasID"", 1, 18) AND t0.""AliasID"" <> t1.""AliasID"" AND t0.""TableID"" = t1.""TableID"" WHERE LENGTH(t0.""AliasID"") > 18 AND t0.""FieldID"" < t1.""FieldID""";
            }
            else
            {
                qm.CommandText = @"SELECT DISTINCT t0.""TableID"", t0.""AliasID"" ""Alias1"", t1.""AliasID"" ""Alias2"" FROM ""CUFD"" t0 INNER JOIN ""CUFD"" t1 on SUBSTRING(t0.""AliasID"", 1, 18) = SUBSTRING(t1.""AliasID"", 1, 18) AND t0.""AliasID"" <> t1.""AliasID"" AND t0.""TableID"" = t1.""TableID"" WHERE LEN(t0.""AliasID"") > 18 AND t0.""FieldID"" < t1.""FieldID""";
            }
            List<Tuple<string, string, string>> resultList = new List<Tuple<string, string, string>>();
            using (CTRecordset rs = qm.Execute(string.Empty))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    // The non-short-circuit & evaluates both lookups, and the pair is added unless
                    // both aliases are excluded.
                    if (!(excludedUDFs.Any(p => p == rs.Fields.Item(@"Alias1").Value.ToString()) & excludedUDFs.Any(p => p == rs.Fields.Item(@"Alias2").Value.ToString())))
                        resultList.Add(new Tuple<string, string, string>(rs.Fields.Item(@"TableID").Value.ToString(), rs.Fields.Item("Alias1").Value.ToString(), rs.Fields.Item(@"Alias2").Value.ToString()));
                    // MoveNext runs on every pass, excluded pair or not, so the loop walks all
                    // RecordCount rows.
                    rs.MoveNext();
                }

            }

            if (resultList.Count > 0)
            {
                // Each pair becomes one line in the form "table - (alias1, alias2)", and all lines
                // are joined into a single entry.
                TestData.AdditionalInformation.Add(string.Join("\n", resultList.Select(p => p.Item1 + " - (" + p.Item2 + ", " + p.Item3 + ")")));
                TestData.Passed = false;
            }
            else
            {
                TestData.Passed = true;
            }

            return TestData;
        }

    }



}
