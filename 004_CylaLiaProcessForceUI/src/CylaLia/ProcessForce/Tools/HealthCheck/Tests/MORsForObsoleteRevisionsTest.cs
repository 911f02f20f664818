/*
 * Runs a warning-level health check that fails when the item-details query returns any rows. Each
 * row becomes one line of DocNum, U_ParentItemCode and U_Code, under a translated heading, and the
 * text is attached to the result as additional information.
 */
using System.Text;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Queries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class MORsForObsoleteRevisionsTest : CustomHealthCheckTest
    {
        [Log]
        public override TestData Run()
        {
            const string INFO = "DORBEFEN_TEST_MORsForObsoleteRevisions_INFO";
            const string RECOMMENDATION = "DORBEFEN_TEST_MORsForObsoleteRevisions_RECOMMENDATION";

            // INFO and RECOMMENDATION are passed as untranslated keys, unlike the title, which is
            // translated here.
            var result = new TestData(
                Translation.GetTranslatedMessage("DORBEFEN_TestObsoleteRevisionForMOrs"),
                TestType.Warning,
                string.Empty,
                INFO,
                RECOMMENDATION
            );

            bool problemFound = false;

            StringBuilder builder = new StringBuilder();
            using (var ds = Query.ItemDetailsQueries.GetManufacturingOrdersForObsoleteRevisions(string.Empty))
            {
                if (ds.RecordCount > 0)
                {
                    // problemFound is set only here, so an empty result passes and adds no
                    // information.
                    problemFound = true;
                    builder.AppendLine(Translation.GetTranslatedMessage("DORBEFEN_TestObsoleteRevisionForMOrsRecommendation"));
                }
                // Fields are read from the current record, then MoveNext advances; without it
                // every line would repeat the first record. With three rows, the builder holds the
                // heading plus three lines.
                for (int i = 0; i < ds.RecordCount; i++)
                {
                    builder.AppendLine(string.Format("{0} : {1} ({2})",
                        ds.Fields.Item("DocNum").Value,
                        ds.Fields.Item("U_ParentItemCode").Value,
                        ds.Fields.Item("U_Code").Value));
                    ds.MoveNext();
                }
            }


            if (problemFound)
            {
                result.AdditionalInformation.Add(builder.ToString());
                // The whole accumulated text goes in as a single entry.
                result.Passed = false;
            }
            else
            {
                result.Passed = true;
            }

            return result;
        }
    }
}
