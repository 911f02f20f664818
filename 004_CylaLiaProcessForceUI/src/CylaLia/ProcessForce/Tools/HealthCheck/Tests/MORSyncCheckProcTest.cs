/*
 * Runs a health check that fails when production order sync is turned on in the config table and
 * the unsynchronized-order query returns rows. The config query is read first, and the second
 * query runs only when the flag is "Y". Any other flag value passes. Each outcome is stored in
 * TestData and returned.
 */
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class MORSyncCheckProcTest : CustomHealthCheckTest
    {
        public override TestData Run()
        {
            // A fresh TestData with Error severity replaces any earlier one, so messages from a
            // previous run are dropped.
            this.TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_MORSyncCheckProcTest"), TestType.Error, @"https://docs.example/pages/viewpage.action?spaceKey=PF100EN&title=MRP+tab", "", "");

           
            using (var rs = new CylaLia.Core.DI.Database.QueryManager()
            {
                CommandText = "SELECT \"U_ProdOrdSync\" FROM \"@DORBEFEN_CONFIG\""
            }.Execute())
            {
                // Only the current row of the config result is read, and the value must match "Y"
                // exactly, including case.
                if (rs.Fields.Item("U_ProdOrdSync").Value.ToString() == "Y")//enabled
                {
                    using (var mor_worm = new QueryManager
                    {
                        CommandText = $"SELECT * FROM \"DORBEFEN_GetUnsynchronizedMOR_WOR\""
                    }.Execute())
                    {
                        // Any row at all fails the check; the rows themselves are not listed, only
                        // a translated restore hint.
                        if (mor_worm.RecordCount > 0)
                        {
                            this.TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_MORSyncPleaseRestore"));
                            this.TestData.Passed = false;
                            return this.TestData;
                        }
                        else
                        {
                            this.TestData.Passed = true;
                            return this.TestData;
                        }
                    }
                }
                else
                    this.TestData.Passed = true;

            }
                     

            // Reached only from the disabled branch, because the enabled branch returns inside the
            // inner using.
            return this.TestData;

        }
    }
}
