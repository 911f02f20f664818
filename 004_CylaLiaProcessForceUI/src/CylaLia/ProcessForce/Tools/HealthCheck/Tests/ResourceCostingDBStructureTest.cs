/*
 * Checks the Resource Costing tables for user-defined fields beyond those the document expects. A
 * Resource Costing document supplies the field lists for its header and for its Costs and
 * OverheadCosts collections. Each list is paired with a table name and label, and
 * HealthCheckTestTools.BuildSQLQuery turns the pairs into one SQL query. The rows come back with
 * Table, TableDescription, IsExtraUDFAvailable and UDFName columns. Rows flagged "Yes" fail the
 * check at Warning severity and are listed with a translated removal hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class ResourceCostingDBStructureTest : CustomHealthCheckTest
    {
        public override TestData Run()
        {
            this.TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_RscCostingDBTest"), TestType.Warning, @"https://docs.example/display/PF100EN/Working+with+User-Defined+Fields", "", "");

            // The document is used only as the source that GetUdoFields reads for the header,
            // Costs and OverheadCosts fields.
            var doc = (CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting.IResourceCosting)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                ObjectTypes.otProdTool_Resource_Costing);

            // Each tuple holds the table name, its readable label and the field string from
            // GetUdoFields, in the order BuildSQLQuery receives them.
            var udofieldList = new List<Tuple<string, string, string>>();
            udofieldList.Add(Tuple.Create<string, string, string>("DORBEFEN_ORCT", "Resource Costing", HealthCheckTestTools.GetUdoFields(doc)));
            udofieldList.Add(Tuple.Create<string, string, string>("DORBEFEN_RCT1", "Resource Costing: Costs", HealthCheckTestTools.GetUdoFields(doc.Costs)));
            udofieldList.Add(Tuple.Create<string, string, string>("DORBEFEN_RCT2", "Resource Costing: Overhead Cst", HealthCheckTestTools.GetUdoFields(doc.OverheadCosts)));

            var sql = HealthCheckTestTools.BuildSQLQuery(udofieldList);

            using (var rs = new CylaLia.Core.DI.Database.QueryManager()
            {
                CommandText = sql
            }.Execute())
            {

                var result = new List<Tuple<string, string, string, string>>();
                // The loop runs RecordCount times and calls MoveNext after each copy, so every
                // returned row is captured before filtering.
                for (int i = 0; i < rs.RecordCount; i++)
                {

                    result.Add(Tuple.Create<string, string, string, string>(rs.Fields.Item("Table").Value.ToString(), rs.Fields.Item("TableDescription").Value.ToString(), rs.Fields.Item("IsExtraUDFAvailable").Value.ToString(), rs.Fields.Item("UDFName").Value.ToString()));
                    rs.MoveNext();
                }

                // The match ignores case, so "yes" and "YES" also count; every other value is
                // treated as a table without extra fields.
                var resultOnlyDanger = result.Where(p => p.Item3.Equals("Yes", StringComparison.InvariantCultureIgnoreCase));

                // For example, two flagged rows give Passed false and two messages: the joined
                // list of both fields, then the removal hint.
                if (resultOnlyDanger.Count() > 0)
                {

                    this.TestData.Passed = false;
                    // Joined as "Description (Table) - 'Field'" with "; " between them, e.g.
                    // "Resource Costing (DORBEFEN_ORCT) - 'X'; Resource Costing: Costs (DORBEFEN_RCT1) -
                    // 'Y'".
                    this.TestData.AdditionalInformation.Add(string.Join("; ", resultOnlyDanger.Select(x => x.Item2 + " ("+x.Item1+") - '" + x.Item4 + "'")));
                    this.TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_PleaseRemoveAboveUDFs"));
                    return this.TestData;
                }
                else
                {

                    // The check also passes when the query returns no rows at all.
                    this.TestData.Passed = true;
                    return this.TestData;
                }


            }
        }

    }
}
