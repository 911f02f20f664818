// The client's goods receipt PO (143) and goods return (182) screens as the add-on extends them: its "from inventory
// transfer" button, open on a new document, saves the document as a draft, adds the lines of the transfer picked in its
// list, and opens the draft as the document, which the user adds (the draft is gone).
using System.Diagnostics;
using System.Threading;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    public class FromInventoryTransferButtonTests
    {
        [Fact]
        public void TheTransferPickedThroughTheButtonFillsTheReceiptAndTheReturn()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_pick_fromtransfer", new[] { "IGE1", "IGN1" });
            ClientUser.Rows(company, "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('V100', 'S'); INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01'), ('02'); " +
                "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('A1'), ('A2'); INSERT INTO \"OWTR\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (5, 5, 'V100'); " +
                "INSERT INTO \"WTR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\", \"WhsCode\") VALUES (5, 0, 'A1', 4, '02'), (5, 1, 'A2', 6, '02')");
            var user = new ClientUser();
            foreach (string[] screen in new[] { new[] { "2306", "143", "PDN1" }, new[] { "2307", "182", "RPD1" } })
            {
                user.Do("menu", screen[0]);
                Gui.Form form = user.Form(screen[1]);
                Assert.True(form.Items.Item("DORBEFEN_ItBtn").Enabled);
                user.Do("set", form.UniqueID, "4", "V100");
                user.Do("rclick", form.UniqueID, "38");
                user.Do("menu", "1292");
                user.Do("cell", form.UniqueID, "38", "1", "1", "A1");
                user.Do("cell", form.UniqueID, "38", "11", "1", "2");
                user.Do("cell", form.UniqueID, "38", "24", "1", "01");
                user.Do("choose", form.UniqueID, "DORBEFEN_ItBtn", "5");
                // The add-on makes the draft on a worker thread, opens it and removes the draft record.
                Gui.Form draft = form;
                for (var watch = Stopwatch.StartNew(); (draft == form || ClientUser.Rows(company, "SELECT COUNT(*) FROM \"ODRF\"") != "0") && watch.ElapsedMilliseconds < 10000;)
                {
                    Thread.Sleep(100);
                    draft = user.Form(screen[1]) ?? form;
                }
                user.Do("press", draft.UniqueID, "1");

                Assert.Equal("V100 A1 2 01 | V100 A1 4 02 | V100 A2 6 02", ClientUser.Rows(company, "SELECT H.\"CardCode\", L.\"ItemCode\", L.\"Quantity\"::float8, L.\"WhsCode\" " +
                    "FROM \"O" + screen[2].Substring(0, 3) + "\" H JOIN \"" + screen[2] + "\" L ON L.\"DocEntry\" = H.\"DocEntry\" ORDER BY L.\"LineNum\""));
            }
        }
    }
}
