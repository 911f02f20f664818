/*
 * Runs two system queries, one over objects and one over logs, and turns their rows into a pass or
 * fail health-check result. Rows that have a positive docEntry and a non-empty objectCode are
 * merged into one map keyed by object code. Run creates the TestData, asks
 * GetDuplicatedULineNumsObjects for that map, and fails the test with one information line per
 * code when the map is not empty.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.Tools.HealthCheck;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class DuplicateULineNumsTest : CustomHealthCheckTest
    {
        /// <summary>
        /// Pairs a document entry with the table its row came from. Each reported row becomes one
        /// of these.
        /// </summary>
        public struct ObjecData
        {
            public int docEntry;
            public string tableName;

            public ObjecData(int _docEntry, string _tableName)
            {
                docEntry = _docEntry;
                tableName = _tableName;
            }
        }

        public override TestData Run()
        {
            var result = new Dictionary<string, List<DuplicateULineNumsTest.ObjecData>>();
            // TestData is replaced with a fresh Error-type result on every run, so no earlier
            // outcome or information lines carry over.
            TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_DuplicateULineNumsTest"), TestType.Error, string.Empty, "", "");
            result = GetDuplicatedULineNumsObjects();
            if (result.Count > 0)
            {
                TestData.Passed = false;

                // Each line reads "[code]: table - entry, …", for example "[X]: T1 - 5, T2 - 7".
                // Distinct drops repeated "table - entry" strings.
                foreach (var item in result)
                    TestData.AdditionalInformation.Add(string.Format("[{0}]: {1}", item.Key, string.Join(", ", item.Value.Select(x => string.Format("{0} - {1}", x.tableName, x.docEntry)).Distinct())));
            }
            else
                TestData.Passed = true;

            return TestData;
        }

        private Dictionary<string, List<DuplicateULineNumsTest.ObjecData>> GetDuplicatedULineNumsObjects()
        {
            var objectsWithDuplicatedULineNums = new Dictionary<string, List<DuplicateULineNumsTest.ObjecData>>();
            var queryManager = new QueryManager();
            int tempDocEntry = 0;
            string tempCode = string.Empty;
            string tempTableName = string.Empty;

            queryManager.CommandText = Query.SystemQueries.GetDuplicatedULineNumsObj(string.Empty);
            using (var recordSet = queryManager.Execute(string.Empty))
            {
                // The loop counts to RecordCount and advances with MoveNext at the end of every
                // pass, including rows that were skipped. Without that call the same row would be
                // read again.
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    tempDocEntry = recordSet.Fields.Item("docEntry").Value;
                    tempCode = recordSet.Fields.Item("objectCode").Value;
                    tempTableName = recordSet.Fields.Item("tableName").Value;

                    // Rows with a docEntry of zero or less, or with an empty object code, are
                    // ignored.
                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(tempCode))
                    {
                        if (objectsWithDuplicatedULineNums.ContainsKey(tempCode))
                        {
                            // Duplicates are checked by docEntry only, within one code, and the
                            // first table name seen is kept. Rows (5, T1) and then (5, T2) under
                            // one code keep only (5, T1).
                            if (!objectsWithDuplicatedULineNums[tempCode].Any(p => p.docEntry == tempDocEntry))
                            {
                                objectsWithDuplicatedULineNums[tempCode].Add(new DuplicateULineNumsTest.ObjecData(tempDocEntry, tempTableName));
                            }
                        }
                        else
                        {
                            objectsWithDuplicatedULineNums.Add(tempCode, new List<DuplicateULineNumsTest.ObjecData> { new DuplicateULineNumsTest.ObjecData(tempDocEntry, tempTableName) });
                        }
                    }
                    recordSet.MoveNext();
                }
            }

            // The log query fills the same map under the same rules. An entry already found by the
            // object query is not added again.
            queryManager.CommandText = Query.SystemQueries.GetDuplicatedULineNumsLogs(string.Empty);
            using (var recordSet = queryManager.Execute(string.Empty))
            {
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    tempDocEntry = recordSet.Fields.Item("docEntry").Value;
                    tempCode = recordSet.Fields.Item("objectCode").Value;
                    tempTableName = recordSet.Fields.Item("tableName").Value;
                    if (tempDocEntry > 0 && !string.IsNullOrEmpty(tempCode))
                    {
                        if (objectsWithDuplicatedULineNums.ContainsKey(tempCode))
                        {
                            if (!objectsWithDuplicatedULineNums[tempCode].Any(p => p.docEntry == tempDocEntry))
                            {
                                objectsWithDuplicatedULineNums[tempCode].Add(new DuplicateULineNumsTest.ObjecData(tempDocEntry, tempTableName));
                            }
                        }
                        else
                        {
                            objectsWithDuplicatedULineNums.Add(tempCode, new List<DuplicateULineNumsTest.ObjecData> { new DuplicateULineNumsTest.ObjecData(tempDocEntry, tempTableName) });
                        }
                    }
                    recordSet.MoveNext();
                }
            }
            // The map is empty when neither query yields a qualifying row, and Run then marks the
            // test as passed.
            return objectsWithDuplicatedULineNums;
        }
    }
}
