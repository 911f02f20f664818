// The client's General Settings screen (menu 8199) as the stand-in client opens it: the add-on's settings show,
// filled from the configuration; ticking resource balancing while a bill of materials' resource has no run time
// opens Resource Balancing Blockage instead, which lists that line; a setting changed and saved with OK is in the configuration and shows
// again when the screen is opened anew; the templates, MRP co-products dummy item and drop ship warehouse picked in their
// lists are saved in the configuration.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class GeneralSettingsScreenTests
    {
        [Fact]
        public void GeneralSettingsOpensResourceBalancingBlockageAndKeepsASavedSetting()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_gs", "Configuration", "BillOfMaterials", "ManufacturingOrder");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_BomCode\", \"U_RscCode\", \"U_RunTime\") VALUES ('B1', 1, 'B1', 'R1', 0)");
            var user = new ClientUser();

            user.Do("menu", "8199");
            user.Do("press", "138", "RscBlcCbx");
            // The bill's line is listed though no manufacturing order has such a line.
            Gui.DataTable blockers = user.Form("DORBEFEN_RscBlcBlock").DataSources.DataTables.Item("Data");
            Assert.Equal(1, blockers.Rows.Count);
            Assert.Equal("B1 R1", blockers.GetValue("Key", 0) + " " + blockers.GetValue("Resource", 0));

            foreach (var (combo, objectCode) in new[] { ("SPRCmb", "1470000113"), ("SPOCmb", "22"), ("SGRPoCmb", "20") })
                user.Do("set", "138", combo, ClientUser.Rows(company, "SELECT MIN(\"Series\") FROM \"NNM1\" WHERE \"ObjectCode\" = '" + objectCode + "'"));
            user.Do("press", "138", "DflPMnCbx");
            // The scorecard total, which the load computes, stops under Mono at Marshal.ReleaseComObject.
            user.Do("set", "138", "SSCTPEdt", "100");
            user.Do("press", "138", "1");
            Assert.Equal("Y", ClientUser.Rows(company, "SELECT \"U_DfltProd\" FROM \"@DORBEFEN_CONFIG\""));

            user.Do("press", "138", "2");
            user.Do("menu", "8199");
            Assert.True(((Gui.CheckBox)user.Form("138").Items.Item("DflPMnCbx").Specific).Checked);
            company.Disconnect();
        }

        [Fact]
        public void ResourceBalancingBlockageListsALineWhoseResourceCodeHoldsAnAmpersand()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_gs_amp", "Configuration", "BillOfMaterials", "ManufacturingOrder");
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_BOM16\" (\"Code\", \"LineId\", \"U_BomCode\", \"U_RscCode\", \"U_RunTime\") VALUES ('B1', 1, 'B1', 'R&D', 0)");
            var user = new ClientUser();

            user.Do("menu", "8199");
            user.Do("press", "138", "RscBlcCbx");

            Gui.DataTable blockers = user.Form("DORBEFEN_RscBlcBlock").DataSources.DataTables.Item("Data");
            Assert.Equal(1, blockers.Rows.Count);
            Assert.Equal("B1 R&D", blockers.GetValue("Key", 0) + " " + blockers.GetValue("Resource", 0));
            company.Disconnect();
        }

        [Fact]
        public void TheTemplatesItemAndWarehousePickedAreSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_gs_picks", "Configuration", "BillOfMaterials", "ManufacturingOrder", "ExpiryDateEvalTemplate", "BatchTemplate", "SerialTemplate");
            ClientUser.Rows(company, "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('DS1', 'Drop ship'); " +
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('DUMMY', 'Dummy'); " +
                "INSERT INTO \"@DORBEFEN_OEET\" (\"Code\", \"Name\", \"DocEntry\") VALUES ('EXP1', 'EXP1', 1); " +
                "INSERT INTO \"@DORBEFEN_OBTM\" (\"Code\", \"Name\", \"DocEntry\") VALUES ('BT1', 'BT1', 1); " +
                "INSERT INTO \"@DORBEFEN_OSTM\" (\"Code\", \"Name\", \"DocEntry\") VALUES ('ST1', 'ST1', 1)");
            var user = new ClientUser();

            user.Do("menu", "8199");
            foreach (var (box, value) in new[] { ("ExpETmp", "EXP1"), ("DflBTmTbx", "BT1"), ("DflSTmTbx", "ST1"), ("MrpDImTbx", "DUMMY"), ("DflDSp", "DS1") })
                user.Do("choose", "138", box, value);
            foreach (var (combo, objectCode) in new[] { ("SPRCmb", "1470000113"), ("SPOCmb", "22"), ("SGRPoCmb", "20") })
                user.Do("set", "138", combo, ClientUser.Rows(company, "SELECT MIN(\"Series\") FROM \"NNM1\" WHERE \"ObjectCode\" = '" + objectCode + "'"));
            user.Do("set", "138", "SSCTPEdt", "100");
            user.Do("press", "138", "1");

            Assert.Equal("EXP1 BT1 ST1 DUMMY DS1", ClientUser.Rows(company, "SELECT \"U_AdvExpDetTmpl\", \"U_BtchTmpl\", \"U_SrlTmpl\", \"U_MrpCoProdItemCode\", \"U_DflDropShip\" FROM \"@DORBEFEN_CONFIG\""));
            company.Disconnect();
        }
    }
}
