/*
 * Runs a health check that reads two settings from the @DORBEFEN_CONFIG table and, when needed,
 * inspects one item in OITM. If U_ProdOrdSync is not "Y", or it is "Y" but U_MrpHrItemCode is
 * empty, the check passes straight away. Otherwise that item code is looked up and its flags are
 * compared with one required combination. A match passes; a mismatch fails and adds a translated
 * note to AdditionalInformation.
 */
namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    using System;

    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Translations;

    public class MORSyncDefaultFinalComponentTest : CustomHealthCheckTest
    {
        public override TestData Run()
        {
            // A new error-level TestData is built on each call; only the branches below change
            // Passed.
            this.TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_MORSyncDefaultFinalComponentTest"), TestType.Error, "https://docs.example/pages/viewpage.action?spaceKey=PF100EN&title=MRP+tab", "", "");

            var qm = new QueryManager();
            qm.CommandText = "SELECT \"U_ProdOrdSync\", \"U_MrpHrItemCode\" FROM \"@DORBEFEN_CONFIG\"";

            var syncDefaultFinalWhs = string.Empty;

            // Only the current row of the config result is read; no other rows are visited.
            using (var recordSet = qm.Execute(string.Empty))
            {
                if (recordSet.Fields.Item("U_ProdOrdSync").Value.ToString() == "Y")
                {
                    if (string.IsNullOrEmpty(recordSet.Fields.Item("U_MrpHrItemCode").Value.ToString()))
                        this.TestData.Passed = true;
                    else
                        syncDefaultFinalWhs = recordSet.Fields.Item("U_MrpHrItemCode").Value.ToString();
                }
                else
                {
                    this.TestData.Passed = true;
                }
            }
            // The item code is non-empty only when sync is "Y" and a code is set, so the item
            // lookup runs only in that case.
            if (!string.IsNullOrEmpty(syncDefaultFinalWhs))
            {
                // Single quotes in the code are doubled so it stays inside the SQL string literal,
                // e.g. A'B becomes 'A''B'.
                qm.CommandText = string.Format("SELECT \"InvntItem\", \"SellItem\", \"PrchseItem\", \"AssetItem\", \"ManBtchNum\", \"ManSerNum\",\"EvalSystem\", \"DfltWH\" FROM \"OITM\" WHERE \"ItemCode\" = '{0}'", syncDefaultFinalWhs.Replace("'", "''"));
                using (var recordSet = qm.Execute(string.Empty))
                {
                    // When no item has this code, neither branch below runs and Passed is not
                    // assigned here.
                    if (recordSet.RecordCount > 0)
                    {
                        var inventoryItem = recordSet.Fields.Item("InvntItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                        var salesItem = recordSet.Fields.Item("SellItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                        var purchaseItem = recordSet.Fields.Item("PrchseItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                        var assetItem = recordSet.Fields.Item("AssetItem").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                        var manageBatchNumbers = recordSet.Fields.Item("ManBtchNum").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                        var manageSerialNumbers = recordSet.Fields.Item("ManSerNum").Value.ToString().Equals("Y", StringComparison.InvariantCultureIgnoreCase);
                        // Unlike the other flags, this one is true for the value "S", not "Y".
                        var evaluationSystem = recordSet.Fields.Item("EvalSystem").Value.ToString().Equals("S", StringComparison.InvariantCultureIgnoreCase);
                        // True when the item has no default warehouse, which the pass rule
                        // requires.
                        var warehouse = string.IsNullOrEmpty(recordSet.Fields.Item("DfltWH").Value.ToString());

                        // All eight conditions must hold, e.g. an inventory item that is also a
                        // sales item fails.
                        if (inventoryItem && !salesItem && !purchaseItem && !assetItem && evaluationSystem && !manageBatchNumbers && !manageSerialNumbers && warehouse)
                        {
                            this.TestData.Passed = true;
                        }
                        else
                        {
                            this.TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_MORSyncFinalComponentSettingsFailed"));
                            this.TestData.Passed = false;
                        }
                    }
                }
            }

            return this.TestData;
        }
    }
}
