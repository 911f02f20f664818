/*
 * Health-check test that reports bill-of-materials entries tied to obsolete revisions and fails
 * with a warning if any exist. All rows go into one StringBuilder, so the whole report becomes a
 * single AdditionalInformation entry, not one entry per row.
 */
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Queries;
using PostSharp.Patterns.Diagnostics;
using System.Text;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class BOMsForObsoleterRevisionTest :CustomHealthCheckTest
    {
        [Log]
        public override TestData Run()
        {

            var output = new TestData(Translation.GetTranslatedMessage("DORBEFEN_TestObsoleteRevisionForBOMs"), TestType.Warning);
            // The flag keeps whether rows existed past the using block, where the recordset is
            // disposed.
            bool bomsFound = false;
            var sb = new System.Text.StringBuilder();
            using (var rs = Query.ItemDetailsQueries.GetBillOfMaterialsForObsoleteRevisions())
            {
                if (rs.RecordCount > 0) 
                {
                    bomsFound = true;
                    sb.AppendLine(Translation.GetTranslatedMessage("DORBEFEN_TestObsoleteRevisionForBOMsRecommendation"));
                }
                
                // With zero rows the body never runs, the builder stays empty and the test passes.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    // For example, "A100 (02) : P200 (5)"; AppendLine ends each row with a
                    // newline.
                    sb.AppendLine(string.Format("{0} ({1}) : {2} ({3})"
                        , rs.Fields.Item("U_ItemCode").Value
                        , rs.Fields.Item("U_Revision").Value
                        , rs.Fields.Item("U_ParentItemCode").Value
                        , rs.Fields.Item("U_Code").Value
                        ));
                    rs.MoveNext();
                }
            }
            if (bomsFound)
            {
                output.AdditionalInformation.Add(sb.ToString());
                output.Passed = false;
            }else
            {
                output.Passed = true;
            }
            return output;
        }
    }
}
