/*
 * Checks that the components used for production order synchronization are set up correctly and
 * reports the result as a health check entry. It first reads the synchronization switch and the
 * two global item codes from the configuration table. If synchronization is off, the test passes
 * at once. When the company uses multiple branches, each branch row supplies its own coproduct and
 * final item, and every branch is checked. Otherwise the two global items are checked. Each failed
 * check sets Passed to false and adds a translated message, so one run lists every problem it
 * finds.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    /// <summary>
    /// Health check test that returns its result through the TestData property it inherits.
    /// </summary>
    public class MORSyncDefaultComponentsTest : CustomHealthCheckTest
    {
        /// <summary>
        /// Builds a new TestData on each call and returns it. The early returns also return this
        /// same object.
        /// </summary>
        public override TestData Run()
        {
            // The result is created with the Warning test type, so a failed check is reported at
            // that level.
            TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_DefaultComponentsForMORSyncTest"), TestType.Warning, "", "", "");

            var query = new QueryManager();
            // One query reads all three configuration columns, and only the current row of the
            // result is used afterwards.
            query.CommandText = "SELECT \"U_ProdOrdSync\", \"U_MrpCoProdItemCode\", \"U_MrpHrItemCode\" FROM \"@DORBEFEN_CONFIG\"";

            using (var configRS = query.Execute(string.Empty))
            {
                // Any value other than exactly "Y", such as "N" or an empty string, counts as
                // synchronization switched off, and no component is checked.
                if (configRS.Fields.Item("U_ProdOrdSync").Value.ToString() != "Y")
                {
                    TestData.Passed = true;
                    return TestData;
                }
                else //Sprawdzanie Branch
                {
                    if (QueryManager.ExecuteSimpleQuery<string>("", "OADM", "MltpBrnchs") == "Y")
                    {
                        // The test starts as passed, and each problem found below switches it to
                        // failed.
                        TestData.Passed = true;
                        TestData.DocumentationLink = "https://connect.example/display/PF100EN/Separate+configuration+for+different+Branches";

                        query.CommandText = "SELECT \"BPLId\", \"BPLName\", \"U_DefaultComp\", \"U_DefaultFinalComp\" FROM \"OBPL\"";

                        using (var branchesRS = query.Execute(string.Empty))
                        {
                            var recordCount = branchesRS.RecordCount;

                            // An empty branch table fails the whole test with a single message and
                            // skips the loop.
                            if (recordCount == 0)
                            {
                                TestData.Passed = false;
                                TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoCoproductNoHeaderDefinedForAnyBranch"));
                                return TestData;
                            }

                            for (int i = 0; i < recordCount; i++)
                            {
                                var branchId = branchesRS.Fields.Item("BPLId").Value.ToString();
                                var branchName = branchesRS.Fields.Item("BPLName").Value.ToString();
                                var coproItem = branchesRS.Fields.Item("U_DefaultComp").Value.ToString();
                                var headerItem = branchesRS.Fields.Item("U_DefaultFinalComp").Value.ToString();
                                // A row with an empty branch id is skipped, but it is still moved
                                // past at the bottom of the loop.
                                if (!string.IsNullOrEmpty(branchId))
                                {
                                    // Example: for branch 3 named "Main" with no coproduct and a
                                    // valid final item, exactly one message tagged "3 - Main" is
                                    // added, and the test fails.
                                    if (string.IsNullOrEmpty(coproItem))
                                    {
                                        TestData.Passed = false;
                                        TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoCoproductDefinedBranch", string.Format("{0} - {1}", branchId, branchName)));
                                    }
                                    else if (HealthCheckTestTools.CheckSyncMORDefaultComponent(coproItem) != HealthCheckTestTools.ComponentState.CorrectConfiguration)
                                    {
                                        TestData.Passed = false;
                                        TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_CoproductSettingsFailed", string.Format("{0} - {1}", branchId, branchName)));
                                    }
                                    // The final item is checked separately from the coproduct, so
                                    // one branch can add two messages.
                                    if (string.IsNullOrEmpty(headerItem))
                                    {
                                        TestData.Passed = false;
                                        TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoFinalDefinedBranch", string.Format("{0} - {1}", branchId, branchName)));
                                    }
                                    else if (HealthCheckTestTools.CheckSyncMORFinalComponent(headerItem) != HealthCheckTestTools.ComponentState.CorrectConfiguration)
                                    {
                                        TestData.Passed = false;
                                        TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_FinalSettingsFailed", string.Format("{0} - {1}", branchId, branchName)));
                                    }
                                }
                                // The cursor moves forward at the end of every pass, including
                                // skipped rows. Without this, the loop would read the first row
                                // recordCount times.
                                branchesRS.MoveNext();
                            }
                        }
                    }
                    else
                    {
                        TestData.Passed = true;
                        TestData.DocumentationLink = "https://connect.example/display/PF100EN/MRP+tab";
                        // These item codes come from the configuration row read at the start, not
                        // from a new query.
                        string coproItem = configRS.Fields.Item("U_MrpCoProdItemCode").Value.ToString();
                        string headerItem = configRS.Fields.Item("U_MrpHrItemCode").Value.ToString();
                        // When both items are missing, one combined message replaces the two
                        // separate "not defined" messages, and the test returns at once.
                        if (string.IsNullOrEmpty(coproItem) && string.IsNullOrEmpty(headerItem))
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoCoproductNoHeaderDefined"));
                            return TestData;
                        }

                        if (string.IsNullOrEmpty(coproItem))
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoCoproductDefined"));
                        }
                        else if (HealthCheckTestTools.CheckSyncMORDefaultComponent(coproItem) != HealthCheckTestTools.ComponentState.CorrectConfiguration)
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_MORSyncComponentSettingsFailed"));
                        }

                        if (string.IsNullOrEmpty(headerItem))
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoFinalDefined"));
                        }
                        else if (HealthCheckTestTools.CheckSyncMORFinalComponent(headerItem) != HealthCheckTestTools.ComponentState.CorrectConfiguration)
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_MORSyncFinalComponentSettingsFailed"));
                        }
                    }
                }
            }
            // Passed is still true here only if every check above succeeded.
            return TestData;
        }
    }
}
