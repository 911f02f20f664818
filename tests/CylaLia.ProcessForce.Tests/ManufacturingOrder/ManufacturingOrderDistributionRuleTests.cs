// The manufacturing order screen's distribution rules: with one dimension the handler opens the distribution rule
// selection instead of the list, and the rule picked there lands in the line it was opened on, not in the order's
// header, and is saved with the order: an item line's (list CFLOcrCodeI), after its operations' resource lines were
// shown, and a resource line's in the operation's grid (list CFLOcrCodeR), beside the operation's empty resource line.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class ManufacturingOrderDistributionRuleTests
    {
        [Fact]
        public void TheRulePickedForAnItemLineIsSavedInTheLine()
        {
            Company company = Order("sbo_test_manufacturingorder_linerule");
            var user = new ClientUser();
            string form = Found(user);

            user.Do("press", form, "tab_2");
            user.Do("choose", form, "Items", "OcrCode", "1", "x");
            user.Do("choose", "DORBEFEN_DistrRule", "3", "Col02", "1", "CC1");
            user.Do("press", "DORBEFEN_DistrRule", "1");
            user.Do("press", form, "1");

            Assert.Equal("CC1", ClientUser.Rows(company, "SELECT \"U_OcrCode\" FROM \"@DORBEFEN_MOR3\""));
            Assert.Equal("", ClientUser.Rows(company, "SELECT \"U_OcrCode\" FROM \"@DORBEFEN_OMOR\""));
            company.Disconnect();
        }

        [Fact]
        public void TheRulePickedForAResourceLineIsSavedInTheLine()
        {
            Company company = Order("sbo_test_manufacturingorder_resourcerule");
            var user = new ClientUser();
            string form = Found(user);

            user.Do("choose", form, "OprRscGrd", "U_OcrCode", "0", "x");
            user.Do("choose", "DORBEFEN_DistrRule", "3", "Col02", "1", "CC1");
            user.Do("press", "DORBEFEN_DistrRule", "1");
            user.Do("press", form, "1");

            Assert.Equal("CC1", ClientUser.Rows(company, "SELECT \"U_OcrCode\" FROM \"@DORBEFEN_MOR16\" WHERE \"U_RscCode\" = 'SAW'"));
            company.Disconnect();
        }

        // An order of one item line and one operation with one resource line.
        private static Company Order(string database)
        {
            Company company = FreshDatabase.Make(database, "ManufacturingOrder", "BillOfMaterials", "Resources", "Operations");
            ClientUser.Rows(company, "INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y'); " +
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'FG', 'R1'); " +
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_BOMCode\", \"U_Quantity\") VALUES (1, 1, 'FG', 'R1', 'B1', 1); " +
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_Quantity\") VALUES (1, 1, 1, 'RM', 2); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 10); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 'SAW')");
            return company;
        }

        // The order found, its operation's resource lines shown (with the operation's empty line); the form's UID.
        private static string Found(ClientUser user)
        {
            string form = user.Open("DORBEFEN_6");
            user.Do("menu", "1281");
            user.Do("set", form, "docEntry", "1");
            user.Do("press", form, "1");
            user.Do("press", form, "tab_6");
            user.Do("press", form, "Operation", "1");
            return form;
        }
    }
}
