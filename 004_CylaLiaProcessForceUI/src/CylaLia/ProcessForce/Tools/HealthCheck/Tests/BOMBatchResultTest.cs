/*
 * Health-check test that runs the potentially problematic BOM query. If it returns any rows, the
 * test fails with a warning and lists each row between a translated intro line and a line of
 * advice. Otherwise it passes.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Queries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class BOMBatchResultTest :CustomHealthCheckTest
    {
        [Log]
        public override TestData Run()
        {
            var output = new TestData(Translation.GetTranslatedMessage("DORBEFEN_BOMBatchResultTest"), TestType.Warning);

            using (var rs = Query.TechnologyQueries.GetPotentialProblematicBoms())
            {
                if (rs.RecordCount > 0)
                {
                    output.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_BOMZeroAddInfo"));
                    // The recordset moves forward only through MoveNext, so each pass reads the
                    // current row and then steps on, with RecordCount bounding the loop.
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        // A row with item A100 and revision 02 becomes "A100 (02)".
                        output.AdditionalInformation.Add(string.Format("{0} ({1})"
                           , rs.Fields.Item("U_ItemCode").Value
                           , rs.Fields.Item("U_Revision").Value
                           ));
                        rs.MoveNext();
                    }
                    output.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_RunBOMSync"));
                    output.Passed = false;
                }
                else
                {
                    output.Passed = true;
                }
            }
            return output;
        }
    }
}
