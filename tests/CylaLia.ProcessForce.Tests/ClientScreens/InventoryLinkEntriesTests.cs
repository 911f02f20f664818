// The client's inventory transfer request (1250000940) and inventory revaluation (70001) screens, opened from their menu
// entries: the MRP relation map entry of a saved request's line looks the request up by its number and series and goes
// to the app engine (whose address is not set here); the revaluation line's item link opens Item Master Data on the
// line's item, which has no bill of materials.
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class InventoryLinkEntriesTests
    {
        [Fact]
        public void TheRelationMapEntryOfATransferRequestLineLooksTheRequestUp()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_itrmap");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A1'); INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01'), ('02')");
            var user = new ClientUser();
            var messages = new List<string>();
            user.Application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            user.Do("menu", "INVENTORY_TRANSFER_REQUEST");
            user.Do("set", "1250000940", "Filler", "01");
            user.Do("set", "1250000940", "ToWhsCode", "02");
            user.Do("rclick", "1250000940", "23");
            user.Do("menu", "1292");
            user.Do("cell", "1250000940", "23", "1", "1", "A1");
            user.Do("cell", "1250000940", "23", "Quantity", "1", "1");
            user.Do("press", "1250000940", "1");
            user.Do("menu", "1291");
            user.Do("rclick", "1250000940", "23", "1", "1");
            user.Do("menu", "shwMRLM");

            Assert.Contains("smt_Error The app engine server address is not set in the general settings.", messages);
            company.Disconnect();
        }

        [Fact]
        public void TheItemLinkOfARevaluationLineOpensItsItem()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_revlink", new[] { "OITM", "OITB", "OITW" }, "ItemDetails", "Configuration", "PreferredVendors", "BillOfMaterials");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A1'); " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('A1', 'A1', 'A1'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Status\", \"U_Default\") VALUES ('A1', 1, 'R1', 'ACT', 'Y')");
            var user = new ClientUser();

            user.Do("menu", "INVENTORY_REVALUATION");
            user.Do("rclick", "70001", "41");
            user.Do("menu", "1292");
            user.Do("cell", "70001", "41", "6", "1", "A1");
            user.Do("cell", "70001", "41", "4", "1", "01");
            user.Do("link", "70001", "41", "6", "1");

            Assert.Equal("A1", user.Form("150").DataSources.DBDataSources.Item("OITM").GetValue("ItemCode", 0));
            company.Disconnect();
        }
    }
}
