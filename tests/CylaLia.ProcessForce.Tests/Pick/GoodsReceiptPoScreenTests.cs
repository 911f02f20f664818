// The client's goods receipt PO screen (form type 143), opened from the client's menu, as the add-on extends it: on
// load it shows the "from inventory transfer" button with its list of transfers; the test protocol picked for a line
// of a receipt added there makes a QC test of that receipt (transaction type PG), its vendor and the line's item.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    public class GoodsReceiptPoScreenTests
    {
        /// <summary>A fresh database with the rows given, and the client's receipt screen opened from its menu entry.</summary>
        static Gui.Form Open(string database, string rows, out ClientUser user, out Company company)
        {
            company = FreshDatabase.Make(database, "QualityControl.QualityControlTest", "QualityControl.TestProtocol");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(rows);
            user = new ClientUser();
            user.Do("menu", "2306");
            return user.Form("143");
        }

        [Fact]
        public void TheReceiptShowsTheFromInventoryTransferButtonWithTheVendorsTransfers()
        {
            Gui.Form form = Open("sbo_test_pick_grpobtn",
                "INSERT INTO \"OWTR\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (11, 11, 'V100'), (12, 12, 'V200')", out ClientUser user, out Company company);
            Gui.Item button = form.Items.Item("DORBEFEN_ItBtn");
            Assert.True(button.Visible);
            Assert.Equal(form.Items.Item("10000330").Top, button.Top);
            Assert.Equal("DORBEFEN_ItCFL", ((Gui.Button)button.Specific).ChooseFromListUID);
            Gui.ChooseFromList transfers = form.ChooseFromLists.Item("DORBEFEN_ItCFL");
            Assert.Equal("67", transfers.ObjectType);

            // With the vendor typed, the button's list holds that vendor's transfers only (another's is not there to choose).
            user.Do("set", form.UniqueID, "4", "V100");
            user.Do("choose", form.UniqueID, "DORBEFEN_ItBtn", "12");
            Gui.Conditions conditions = transfers.GetConditions();
            Assert.Equal("1 CardCode V100", conditions.Count + " " + conditions.Item(0).Alias + " " + conditions.Item(0).CondVal);
        }

        [Fact]
        public void TheTestProtocolPickedForALineOfAnAddedReceiptMakesItsTest()
        {
            Gui.Form form = Open("sbo_test_pick_grpoqct",
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('V100', 'S'); INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01'); " +
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('GRPOQ', 'Item'); " +
                "INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_TestPrclCode\", \"U_ItemCode\", \"U_TrsPurGdsRcptPo\") VALUES ('1', '1', 'TP1', 'GRPOQ', 'Y'), ('2', '2', 'TP2', 'GRPOQ', 'Y')",
                out ClientUser user, out Company company);
            string receipt = form.UniqueID;
            // The user adds a receipt of the item from vendor V100, browses to it, right-clicks its line and picks the entry
            // that creates a QC test, then the second protocol listed, and adds the test.
            user.Do("set", receipt, "4", "V100");
            user.Do("rclick", receipt, "38");
            user.Do("menu", "1292");
            user.Do("cell", receipt, "38", "1", "1", "GRPOQ");
            user.Do("cell", receipt, "38", "11", "1", "5");
            user.Do("cell", receipt, "38", "24", "1", "01");
            user.Do("press", receipt, "1");
            user.Do("menu", "1291");
            user.Do("rclick", receipt, "38", "1", "1");
            user.Do("menu", "DORBEFEN_CreateQualityControlTest|" + receipt + "|1", receipt);
            string selector = user.Form("DORBEFEN_DataSelector").UniqueID;
            user.Do("press", selector, "grid", "1");
            user.Do("press", selector, "selectBtn");
            Gui.Form test = user.Form("DORBEFEN_QCTest");
            Assert.Equal("GRPOQ", ((Gui.EditText)test.Items.Item("ItmCodTbx").Specific).Value);
            user.Do("press", test.UniqueID, "1");

            Assert.Equal("TP2 PG V100 1 GRPOQ Item", ClientUser.Rows(company, "SELECT T.\"U_TestProtocolNo\", T.\"U_TransType\", T.\"U_BpCode\", T.\"U_MnfOrder\", T.\"U_ItemCode\", T.\"U_ItemName\" " +
                "FROM \"@DORBEFEN_OQCT\" T JOIN \"OPDN\" R ON R.\"DocEntry\" = T.\"U_MnfOrder\" AND R.\"CardCode\" = 'V100'"));
        }
    }
}
