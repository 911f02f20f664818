// The client's serial number details screen (form 65051): a right click on a serial that has QC tests
// offers "open existing QC test"; picked while the menu is up, it lists the tests of that serial in
// the data selector, and the test picked there opens on the QC test screen (its menu entry, behind the
// licence check); Create Quality Control Test on the serial's row lists the
// serial's test protocols. On a database of its own.
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class SerialNumberDetailsQCTestTests
    {
        [Fact]
        public void AnExistingQCTestOfTheSerialIsPickedAndOpened()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_snqct", "QualityControl.QualityControlTest", "QualityControl.Complaint", "ManufacturingOrder");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'SN-1', 7, 'S-7'); " +
                "INSERT INTO \"@DORBEFEN_OQCT\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_TransType\") VALUES (3, 3, 'SN-1', 'ST'), (4, 4, 'SN-1', 'ST'); " +
                "INSERT INTO \"@DORBEFEN_QCT3\" (\"DocEntry\", \"LineId\", \"U_SysNumber\") VALUES (3, 1, 8), (4, 1, 7)");
            var user = new ClientUser();
            Gui.Application application = user.Application;
            // The client's screen, from its menu, finds the serial.
            user.Do("menu", "12291");
            Gui.Form form = user.Form("65051");
            user.Do("set", form.UniqueID, "40", "SN-1");
            user.Do("set", form.UniqueID, "62", "S-7");
            user.Do("press", form.UniqueID, "1");
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_OQCT\" FatherUID=\"4352\" String=\"QC Test\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);

            // The user picks the entry while the context menu is up.
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    application.ActivateMenuItem("DORBEFEN_OpenExsitingQualityControlTest");
            };
            var asked = new List<string>();
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction)
                    asked.Add(menu.MenuUID);
            };
            user.Do("rclick", form.UniqueID, "46");
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            Gui.DataTable tests = ((Gui.Grid)selector.Items.Item("grid").Specific).DataTable;
            Assert.Equal(1, tests.Rows.Count);
            Assert.Equal("4", tests.GetValue("DocEntry", 0).ToString());

            user.Do("press", selector.UniqueID, "grid", "0");
            user.Do("press", selector.UniqueID, "selectBtn");
            Assert.Contains("DORBEFEN_OQCT", asked);
            company.Disconnect();
        }

        [Fact]
        public void CreateQualityControlTestOnAFoundSerialListsItsTestProtocols()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_clientscreens_snqcp", new[] { "OSRN" }, "QualityControl.TestProtocol");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ManSerNum\") VALUES ('SN-1', 'Y'); " +
                "INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (1, 'SN-1', 7, 'S-7'); " +
                "INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_TrsInvSnReTest\") VALUES ('P1', 'P1', 'SN-1', 'Y')");
            var user = new ClientUser();

            user.Do("menu", "12291");
            user.Do("set", "65051", "40", "SN-1");
            user.Do("set", "65051", "62", "S-7");
            user.Do("press", "65051", "1");
            user.Do("rclick", "65051", "43", "0", "1");
            user.Do("menu", "DORBEFEN_CreateQualityControlTest|1");

            Gui.Form selector = user.Application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            Assert.Equal(1, ((Gui.Grid)selector.Items.Item("grid").Specific).DataTable.Rows.Count);
            company.Disconnect();
        }
    }
}
