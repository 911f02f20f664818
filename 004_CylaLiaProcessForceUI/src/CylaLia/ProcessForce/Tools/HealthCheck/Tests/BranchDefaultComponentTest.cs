/*
 * Checks that default component item codes are configured and returns a warning-level TestData
 * that fails on the first missing setting it finds. A simple query on OADM.MltpBrnchs picks the
 * path. When it is "Y", each OBPL row with a non-empty BPLId must have both U_DefaultComp and
 * U_DefaultFinalComp. Otherwise the first row of @DORBEFEN_CONFIG must have both
 * U_MrpCoProdItemCode and U_MrpHrItemCode. Each failure adds one translated message to
 * AdditionalInformation and returns at once, and each query result is disposed in a finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class BranchDefaultComponentTest : CustomHealthCheckTest
    {
        #region Public Methods

        /// <summary>
        /// Each call assigns a new TestData to the inherited property, so messages from an earlier
        /// run are not carried over.
        /// </summary>
        public override TestData Run()
        {
            TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_BranchDefaultComponentsTest"),
                TestType.Warning, "", "", "");
            // Only the exact value "Y" selects the per-branch path; any other value, including an
            // empty one, falls through to the config-table path.
            if (QueryManager.ExecuteSimpleQuery<string>("", "OADM", "MltpBrnchs") == "Y")
            {
                // The link is set before querying, so failure results carry it too.
                TestData.DocumentationLink =
                    "https://wiki.example/display/PF100EN/Separate+configuration+for+different+Branches";
                var qm =
                    new QueryManager
                    {
                        CommandText =
                            $"SELECT \"BPLId\", \"BPLName\", \"U_DefaultComp\", \"U_DefaultFinalComp\" FROM \"OBPL\""
                    }.Execute("");
                {
                    try
                    {
                        var rc = qm.RecordCount;
                        // An empty OBPL result fails with its own message, separate from the
                        // per-branch messages.
                        if (rc == 0)
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage(
                                    "DORBEFEN_BranchComponentsTest_NoCoproductNoHeaderDefinedForAnyBranch"));
                            return TestData;
                        }

                        // The loop runs RecordCount times and reads the current row before
                        // MoveNext advances. For example, with three rows where the second lacks
                        // U_DefaultComp, the first passes, the second returns a failure, and the
                        // third is never read.
                        for (var i = 0; i < rc; i++)
                        {
                            var branchId = qm.Fields.Item("BPLId").Value.ToString();
                            var branchName = qm.Fields.Item("BPLName").Value.ToString();
                            var defaultComponent = qm.Fields.Item("U_DefaultComp").Value.ToString();
                            var defaultFinalComponent = qm.Fields.Item("U_DefaultFinalComp").Value.ToString();
                            // Rows with an empty BPLId are not checked but are still advanced past
                            // by MoveNext below.
                            if (!string.IsNullOrEmpty(branchId))
                            {
                                // The default component is checked first, so a branch missing both
                                // values reports only the missing default component.
                                if (string.IsNullOrEmpty(defaultComponent))
                                {
                                    TestData.Passed = false;
                                    // The branch is identified in the message as "id - name", for
                                    // example "3 - X".
                                    TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage(
                                            "DORBEFEN_BranchComponentsTest_NoCoproductDefinedBranch",
                                            string.Format("{0} - {1}", branchId, branchName)));
                                    return TestData;
                                }

                                if (string.IsNullOrEmpty(defaultFinalComponent))
                                {
                                    TestData.Passed = false;
                                    TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage(
                                            "DORBEFEN_BranchComponentsTest_NoFinalDefinedBranch",
                                            string.Format("{0} - {1}", branchId, branchName)));
                                    return TestData;
                                }
                            }

                            // MoveNext must stay outside the BPLId check; otherwise a skipped row
                            // would be read again on every later iteration.
                            qm.MoveNext();
                        }
                    }
                    finally
                    {
                        // The finally block also runs on the early returns inside try, so the
                        // result is disposed on every path.
                        qm?.Dispose();
                    }
                }
            }
            else
            {
                TestData.DocumentationLink = "https://wiki.example/display/PF100EN/MRP+tab";
                var qm2 =
                    new QueryManager
                    {
                        CommandText =
                            $"SELECT \"U_MrpCoProdItemCode\", \"U_MrpHrItemCode\" FROM \"@DORBEFEN_CONFIG\""
                    }.Execute("");
                {
                    try
                    {
                        // An empty config table reuses the message for both codes missing.
                        if (qm2.RecordCount == 0)
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage(
                                    "DORBEFEN_BranchComponentsTest_NoCoproductNoHeaderDefined"));
                            return TestData;
                        }

                        // Only the first row of the config table is read.
                        var mrpCoProduct = qm2.Fields.Item("U_MrpCoProdItemCode").Value.ToString();
                        var mrpHeader = qm2.Fields.Item("U_MrpHrItemCode").Value.ToString();
                        // Checking for both values empty first gives a single combined message;
                        // the two checks below then each handle exactly one missing value.
                        if (string.IsNullOrEmpty(mrpCoProduct) && string.IsNullOrEmpty(mrpHeader))
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage(
                                    "DORBEFEN_BranchComponentsTest_NoCoproductNoHeaderDefined"));
                            return TestData;
                        }

                        if (string.IsNullOrEmpty(mrpCoProduct))
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoCoproductDefined"));
                            return TestData;
                        }

                        if (string.IsNullOrEmpty(mrpHeader))
                        {
                            TestData.Passed = false;
                            TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BranchComponentsTest_NoFinalDefined"));
                            return TestData;
                        }
                    }
                    finally
                    {
                        qm2?.Dispose();
                    }
                }
            }

            // Reached only when no check on either path returned early.
            TestData.Passed = true;
            return TestData;
        }

        #endregion Public Methods
    }
}
