// The client's blanket agreement screens as the stand-in client opens them from its menu and saves them through the
// DI stand-in: an item picked on a sales agreement's line gets its default revision, saved with the line; a right
// click on a new purchase agreement's line, saved in its default series, offers the MRP relation map, which looks the
// agreement up and goes to the app engine (whose address is not set here).
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class BlanketAgreementScreensTests
    {
        [Fact]
        public void AnItemPickedOnASalesAgreementLineGetsItsDefaultRevision()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_sba", new[] { "OAT1" }, "ItemDetails");
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('C1', 'C'); INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A1'); " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('A1', 'A1', 'A1'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\", \"U_Default\") VALUES ('A1', 1, 'R1', 'First', 'ACT', 'Y')");
            var user = new ClientUser();

            user.Do("menu", "SALES_BLANKET_AGREEMENT");
            user.Do("set", "1250000100", "1250000006", "C1");
            user.Do("rclick", "1250000100", "1250000045");
            user.Do("menu", "1292");
            user.Do("choose", "1250000100", "1250000045", "1250000001", "1", "A1");
            // The revision is filled by the handler's worker thread.
            var line = (SAPbouiCOM.Matrix)user.Form("1250000100").Items.Item("1250000045").Specific;
            for (var watch = Stopwatch.StartNew(); ((SAPbouiCOM.EditText)line.GetCellSpecific("U_Revision", 1)).Value == string.Empty && watch.ElapsedMilliseconds < 5000;) Thread.Sleep(50);
            user.Do("press", "1250000100", "1");

            Assert.Equal("A1 R1 First", ClientUser.Rows(company, "SELECT \"ItemCode\", \"U_Revision\", \"U_RevisionName\" FROM \"OAT1\""));
            company.Disconnect();
        }

        [Fact]
        public void TheRelationMapEntryOfAPurchaseAgreementLineLooksTheAgreementUp()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_pba");
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('V1', 'S'); INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A1')");
            var user = new ClientUser();
            var messages = new List<string>();
            user.Application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            user.Do("menu", "PURCHASE_BLANKET_AGREEMENT");
            user.Do("set", "1250000102", "1250000006", "V1");
            user.Do("rclick", "1250000102", "1250000045");
            user.Do("menu", "1292");
            user.Do("choose", "1250000102", "1250000045", "1250000001", "1", "A1");
            user.Do("press", "1250000102", "1");
            user.Do("menu", "1291");
            user.Do("rclick", "1250000102", "38", "0", "1");
            user.Do("menu", "shwMRLM");

            Assert.Contains("smt_Error The app engine server address is not set in the general settings.", messages);
            company.Disconnect();
        }
    }
}
