/*
 * Flags bill of materials headers that have no lines at all, and fails with one entry per affected
 * item code and revision. Run sets up a passing TestData, then runs a left outer join from
 * "@DORBEFEN_OBOM" to "@DORBEFEN_BOM1" on "Code", keeping only headers where the join found no
 * line. It copies every returned row into a list, then marks the test failed if the list is not
 * empty.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class BOMhaveRawMaterialsTest:CustomHealthCheckTest
    {
        public override TestData Run()
        {
            try
            {
                this.TestData = new TestData(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOMhaveRawMaterialsTest"), TestType.Error,"https://help.example/display/PF100EN/Items+Tab");
                QueryManager qm=new QueryManager();
                qm.CommandText = "select t0.\"U_ItemCode\",t0.\"U_Revision\" from \"@DORBEFEN_OBOM\" t0 left outer join \"@DORBEFEN_BOM1\" t1 on t0.\"Code\" = t1.\"Code\" where t1.\"Code\" is null";
                // Passed starts as true, so an empty result set leaves the test passing without
                // any extra step.
                this.TestData.Passed = true;

                var fields = new List<Tuple<string, string>>();
                using (var result = qm.Execute(string.Empty))
                {
                    // Each row is read before MoveNext is called, so the first record is not
                    // skipped; the loop runs RecordCount times.
                    for (int i = 0; i < result.RecordCount; i++)
                    {
                        fields.Add(new Tuple<string, string>(result.Fields.Item("U_ItemCode").Value.ToString(), result.Fields.Item("U_Revision").Value.ToString()));
                        result.MoveNext();
                    }
                }
                if (fields.Count > 0)
                {
                    this.TestData.Passed = false;
                    foreach (var tuple in fields)
                    {
                        // Each entry reads like "BOM - A100, 01", giving the item code and then
                        // the revision.
                        this.TestData.AdditionalInformation.Add($"BOM - {tuple.Item1}, {tuple.Item2}");
                    }
                }
                return this.TestData;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
