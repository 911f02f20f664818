// The client's user defaults (153), inventory status (154), document settings (228), activity (651), MRP forecast
// (65201), pegging information (65204), item availability check (65050) and filter table (60268) screens as the
// stand-in client opens them from their menus: user defaults saved with standard production off disable the production
// menus; the inventory status grid gets the manufacturing orders of its production orders; a document type with lead
// times shows the add-on's lead time fields; the links of an activity, a forecast line and a pegged production order and
// the availability check's bill of materials button ask for the add-on's manufacturing order or bill of materials
// screen, whose licence check the stand-in licence server refuses; the filter table, opened from the document status
// change wizard's filtering and closed unfiltered, gives the wizard its orders grid back; an activity is tied to a
// manufacturing order, one of its operations and a resource through the lists of its buttons, and to an additional
// batch by the batch's code.
using System.IO;
using System.Reflection;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class SettingsAndPlanningScreensTests
    {
        private const string Bill = "INSERT INTO \"OITM\" (\"ItemCode\") VALUES ('FG'), ('RM'); " +
            "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('FG', 'FG', 'FG'); " +
            "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Default\") VALUES ('FG', 1, 'R1', 'Y'); " +
            "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'FG', 'R1')";

        private const string Orders = "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 7, 'FG'); " +
            "INSERT INTO \"OWOR\" (\"DocEntry\", \"DocNum\", \"ItemCode\", \"U_MnfOrdDocEntry\") VALUES (3, 3, 'FG', 7)";

        /// <summary>What the stand-in client prints while the actions run, with the add-on's bill of materials and
        /// manufacturing order menu entries in place.</summary>
        private static string Printed(ClientUser user, params string[][] actions)
        {
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_2\" FatherUID=\"4352\" String=\"Bill of Materials\"/>" +
                "<Menu UniqueID=\"DORBEFEN_6\" FatherUID=\"4352\" String=\"Manufacturing Order\"/></action></Menus></Application>";
            user.Application.LoadBatchActions(ref menus);
            PropertyInfo output = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
            var log = new StringWriter();
            output.SetValue(null, log);
            try
            {
                foreach (var action in actions) user.Do(action);
            }
            finally
            {
                output.SetValue(null, System.Console.Out);
            }
            return log.ToString();
        }

        [Fact]
        public void UserDefaultsWithStandardProductionOffDisableTheProductionMenusAndOnEnablesThem()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_udg", new[] { "OUSR", "OUDG" }, "Configuration");
            ClientUser.Rows(company, "UPDATE \"OUSR\" SET \"DfltsGroup\" = 'G1'; UPDATE \"@DORBEFEN_CONFIG\" SET \"U_DfltProd\" = 'Y'");
            var user = new ClientUser();

            user.Do("menu", "USER_DEFAULTS");
            user.Do("set", "153", "5", "G1");
            user.Do("set", "153", "stdProCbx", "N");
            user.Do("press", "153", "1");

            Assert.Equal("N", ClientUser.Rows(company, "SELECT \"U_StdProd\" FROM \"OUDG\" WHERE \"Code\" = 'G1'"));
            Assert.False(user.Application.Menus.Item("4369").Enabled);

            // Switched on again, the menus come back (and later tests find them as a session starts).
            user.Do("menu", "1281");
            user.Do("set", "153", "5", "G1");
            user.Do("press", "153", "1");
            user.Do("set", "153", "stdProCbx", "Y");
            user.Do("press", "153", "1");
            Assert.True(user.Application.Menus.Item("4369").Enabled);
            company.Disconnect();
        }

        [Fact]
        public void InventoryStatusShowsTheManufacturingOrderOfAProductionOrder()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_invstat", new[] { "OWOR" }, "ManufacturingOrder");
            ClientUser.Rows(company, Orders);
            var user = new ClientUser();

            user.Do("menu", "INVENTORY_STATUS");
            user.Do("set", "154", "5", "FG");
            user.Do("rclick", "154", "10000054");
            user.Do("menu", "1292");
            foreach (var (column, value) in new[] { ("10000001", "PdO 3"), ("10000009", "5"), ("10000019", "202"), ("10000021", "3") })
                user.Do("cell", "154", "10000054", column, "1", value);
            user.Do("press", "154", "10000055");

            var orders = (Gui.Matrix)user.Form("154").Items.Item("CustomMtx").Specific;
            Assert.Equal("7", orders.GetCellSpecific("MorNo", 1).Value);
            company.Disconnect();
        }

        [Fact]
        public void DocumentSettingsShowTheLeadTimesOfAPurchaseOrder()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_docset");
            var user = new ClientUser();

            user.Do("menu", "DOCUMENT_SETTINGS");
            user.Do("set", "228", "6", "22");

            Gui.Items items = user.Form("228").Items;
            Assert.True(items.Item("iLeadTimE").Visible && items.Item("rLeadTimE").Visible);
            Assert.False(items.Item("ValRevRDR").Visible);
            company.Disconnect();
        }

        [Fact]
        public void AnActivitysDocumentLinkAsksForItsManufacturingOrder()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_activity", new[] { "OCLG" });
            ClientUser.Rows(company, "INSERT INTO \"OCLG\" (\"ClgCode\", \"U_DocType\", \"U_DocNum\", \"U_DocKey\") VALUES (1, 'DORBEFEN_ManufacOrd', '7', '7')");
            var user = new ClientUser();

            user.Do("menu", "2563");
            user.Do("menu", "1290");

            Assert.Contains("REFUSED: MENU DORBEFEN_6", Printed(user, new[] { "press", "651", "lnkDspBoat" }));
            company.Disconnect();
        }

        // The add-on's object combo points the document button at that object's list; an order's operation and resource
        // are picked in the selectors over its lines (one line each, which the selector takes), and the activity keeps them.
        [Fact]
        public void AnActivityIsTiedToAManufacturingOrderItsOperationAndResource()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_activity_mor", new[] { "OCLG" }, "ManufacturingOrder", "Resources", "Operations");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\") VALUES (4, 1004); " +
                "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\") VALUES ('CUT', 'CUT', 'CUT'); " +
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\") VALUES ('SAW', 'SAW', 'SAW'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\") VALUES (4, 1, 1, 1, 'CUT'); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\") VALUES (4, 1, 2, 1, 'CUT', 'SAW')");
            var user = new ClientUser();

            user.Do("menu", "2563");
            user.Do("set", "651", "tbServCall", "DORBEFEN_ManufacOrd");
            user.Do("choose", "651", "clfDspBoat", "4");
            user.Do("choose", "651", "clfOpr", "x");
            user.Do("choose", "651", "clfRsc", "x");
            user.Do("press", "651", "1");

            Assert.Equal("DORBEFEN_ManufacOrd 4 1004 CUT 1 SAW 2", ClientUser.Rows(company, "SELECT \"U_DocType\", \"U_DocKey\", \"U_DocNum\", " +
                "\"U_OprCode\", \"U_OprLineNum\", \"U_RscCode\", \"U_RscLineNum\" FROM \"OCLG\""));
            company.Disconnect();
        }

        [Fact]
        public void AnActivityTiedToABatchKeepsTheBatchsCode()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_activity_batch", new[] { "OCLG" }, "AdditionalBatchDetails");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OABT\" (\"Code\", \"Name\", \"DocEntry\", \"U_DistNumber\") VALUES ('B7', 'B7', 3, 'LOT-7')");
            var user = new ClientUser();

            user.Do("menu", "2563");
            user.Do("set", "651", "tbServCall", "DORBEFEN_AdditonalBatch");
            user.Do("choose", "651", "clfDspBoat", "B7");
            user.Do("press", "651", "1");

            Assert.Equal("B7 LOT-7", ClientUser.Rows(company, "SELECT \"U_DocKey\", \"U_DocNum\" FROM \"OCLG\""));
            company.Disconnect();
        }

        [Fact]
        public void AForecastLinesItemLinkAsksForItsBillOfMaterials()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_forecast", "BillOfMaterials", "ItemDetails");
            ClientUser.Rows(company, Bill);
            var user = new ClientUser();

            user.Do("menu", "MRP_FORECASTS");
            user.Do("rclick", "65201", "11");
            user.Do("menu", "1292");
            user.Do("cell", "65201", "11", "1", "1", "FG");
            Gui.Form itemMasterData = user.Form("150");

            Assert.Contains("REFUSED: MENU DORBEFEN_2", Printed(user, new[] { "link", "65201", "11", "1", "1" }));
            Assert.Same(itemMasterData, user.Form("150"));
            company.Disconnect();
        }

        [Fact]
        public void APeggedProductionOrdersLinkAsksForItsManufacturingOrder()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_pegging", new[] { "OWOR" }, "ManufacturingOrder");
            ClientUser.Rows(company, Orders);
            var user = new ClientUser();

            user.Do("menu", "PEGGING_INFORMATION");
            user.Do("rclick", "65204", "14");
            user.Do("menu", "1292");
            user.Do("cell", "65204", "14", "1", "1", "3");
            user.Do("cell", "65204", "14", "2", "1", "Production Order");

            Assert.Contains("REFUSED: MENU DORBEFEN_6", Printed(user, new[] { "link", "65204", "14", "5", "1" }));
            company.Disconnect();
        }

        [Fact]
        public void TheAvailabilityChecksBillOfMaterialsButtonAsksForTheItemsBill()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_availability", "BillOfMaterials", "ItemDetails");
            ClientUser.Rows(company, Bill);
            var user = new ClientUser();

            // No sales order line's revision kept from before: the item's default revision is asked for.
            CylaLia.Core.UI.Tools.FormDataHolder.Clear("139");
            user.Do("menu", "ITEM_AVAILABILITY_CHECK");
            user.Do("set", "65050", "4", "FG");

            Assert.Contains("REFUSED: MENU DORBEFEN_2", Printed(user, new[] { "press", "65050", "22" }));
            company.Disconnect();
        }

        [Fact]
        public void TheFilterTableClosedUnfilteredGivesTheWizardItsOrdersBack()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_filter", "ManufacturingOrder", "Resources", "Configuration");
            var user = new ClientUser();
            string wizard = user.Open("DORBEFEN_DocStaChaWiz");
            user.Do("press", wizard, "schChck");
            user.Do("press", wizard, "NextBtn");

            user.Do("press", wizard, "EnableFilt");
            Assert.False(user.Form("DORBEFEN_DocStaChaWiz").Items.Item("morOrdrs").Enabled);
            user.Do("press", "60268", "2");

            Gui.Items items = user.Form("DORBEFEN_DocStaChaWiz").Items;
            Assert.True(items.Item("morOrdrs").Enabled);
            Assert.Equal("Filtering", ((Gui.Button)items.Item("EnableFilt").Specific).Caption);
            company.Disconnect();
        }
    }
}
