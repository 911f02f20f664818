/*
 * Checks whether the Item Costing header table and its child tables carry user-defined fields
 * beyond those the document object knows. Run pairs each table name with a description and the
 * field list read from the matching document part, then passes them to
 * HealthCheckTestTools.BuildSQLQuery. The query returns one row per reported field. Rows flagged
 * "Yes" in IsExtraUDFAvailable fail the test and are listed in AdditionalInformation. With no such
 * rows the test passes.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.HealthCheck.Tests
{
    public class ItemCostingDBStructureTest : CustomHealthCheckTest
    {
        /// <summary>
        /// TestData is created fresh on each call, so results from an earlier run are replaced
        /// rather than added to.
        /// </summary>
        public override TestData Run()
        {
            this.TestData = new TestData(Translation.GetTranslatedMessage("DORBEFEN_ItemCostingDBTest"), TestType.Warning, "https://help.example/display/PF100EN/Working+with+User-Defined+Fields",
               "", "");
            // The document is created with an empty key only so that its field set, and those of
            // its child collections, can be read for the query.
            IItemCosting itemCostingDocument = (IItemCosting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemCosting);
            List<Tuple<string, string, string>> udos = new List<Tuple<string, string, string>>();
            // Each tuple holds the table name, the description shown in the report, and the field
            // list from HealthCheckTestTools.GetUdoFields.
            udos.Add(Tuple.Create("DORBEFEN_OITC", "Item Costing", HealthCheckTestTools.GetUdoFields(itemCostingDocument)));
            udos.Add(Tuple.Create("DORBEFEN_ITC1", "Item Costing: Costing Details", HealthCheckTestTools.GetUdoFields(itemCostingDocument.CostingDetails)));
            udos.Add(Tuple.Create("DORBEFEN_ITC2", "Item Costing: CoProducts", HealthCheckTestTools.GetUdoFields(itemCostingDocument.Coproducts)));
            udos.Add(Tuple.Create("DORBEFEN_ITC3", "Item Costing: Scrap", HealthCheckTestTools.GetUdoFields(itemCostingDocument.Scrap)));
            udos.Add(Tuple.Create("DORBEFEN_ITC5", "Item Costing: Rolled Cost", HealthCheckTestTools.GetUdoFields(itemCostingDocument.RolledCostPrecision)));
            udos.Add(Tuple.Create("DORBEFEN_ITC6", "Item Costing: Overhead Costs", HealthCheckTestTools.GetUdoFields(itemCostingDocument.OverheadCosts)));
            udos.Add(Tuple.Create("DORBEFEN_ITC7", "Item Costing: Costed BOM Lines", HealthCheckTestTools.GetUdoFields(itemCostingDocument.CostedBomLines)));
            var query = new QueryManager();
            query.CommandText = HealthCheckTestTools.BuildSQLQuery(udos);

            using (var rec = query.Execute(string.Empty))
            {
                List<Tuple<string, string, string, string>> udoToCheck = new List<Tuple<string, string, string, string>>();
                // MoveNext advances the recordset cursor; without it, every pass would read the
                // same row.
                for (int i = 0; i < rec.RecordCount; i++)
                {
                    udoToCheck.Add(Tuple.Create(rec.Fields.Item("Table").Value.ToString(), rec.Fields.Item("TableDescription").Value.ToString(), rec.Fields.Item("IsExtraUDFAvailable").Value.ToString(), rec.Fields.Item("UDFName").Value.ToString()));
                    rec.MoveNext();
                }
                // This set holds the rows that report an extra field, matched on "Yes" in any
                // letter case.
                var udosWithoutExtra = udoToCheck.Where(p => p.Item3.Equals("Yes", StringComparison.InvariantCultureIgnoreCase));
                if(udosWithoutExtra.Count() > 0)
                {
                    this.TestData.Passed = false;
                    // Each extra field becomes one entry such as "Item Costing: Scrap (DORBEFEN_ITC3)
                    // - 'FieldName'", and all entries are joined with "; " into a single line.
                    this.TestData.AdditionalInformation.Add(string.Join("; ", udosWithoutExtra.Select(x => x.Item2 + " (" +  x.Item1 + ") - '" + x.Item4 + "'")));
                    // The translated removal request follows the list as a second entry.
                    this.TestData.AdditionalInformation.Add(Translation.GetTranslatedMessage("DORBEFEN_PleaseRemoveAboveUDFs"));
                }
                else
                {
                    this.TestData.Passed = true;
                }
            }
            return this.TestData;
        }

    }
}
