// The client's serial number details screen (form 65051): a right click on a serial that has QC tests
// offers "open existing QC test"; picked while the menu is up, it lists the tests of that serial in
// the data selector, and the test picked there opens on the QC test screen (its menu entry, behind the
// licence check). On a database of its own.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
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
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            // The client's screen: its status (46), its transactions matrix (43) and the serial (OSRN).
            string xml = "<Application><forms><action type=\"add\"><form uid=\"SND65051s20abd\" FormType=\"65051\" title=\"Serial Number Details\" mode=\"1\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OSRN\"/></action></dbdatasources></datasources>" +
                "<items><action type=\"add\"><item uid=\"46\" type=\"113\" left=\"5\" top=\"5\" width=\"80\" height=\"14\"/>" +
                "<item uid=\"43\" type=\"127\" left=\"5\" top=\"30\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
                "<column uid=\"0\" type=\"16\"/><column uid=\"U_Revision\" type=\"16\"/></action></columns></specific></item>" +
                "</action></items></form></action>" +
                "</forms></Application>";
            application.LoadBatchActions(ref xml);
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_OQCT\" FatherUID=\"4352\" String=\"QC Test\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            Gui.Form form = application.Forms.Item("SND65051s20abd");
            Gui.DBDataSource serial = form.DataSources.DBDataSources.Item("OSRN");
            if (serial.Size == 0)
                serial.InsertRecord(0);
            serial.SetValue("ItemCode", 0, "SN-1");
            serial.SetValue("SysNumber", 0, "7");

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
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "46" } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            Gui.DataTable tests = ((Gui.Grid)selector.Items.Item("grid").Specific).DataTable;
            Assert.Equal(1, tests.Rows.Count);
            Assert.Equal("4", tests.GetValue("DocEntry", 0).ToString());

            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "0" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
            Assert.Contains("DORBEFEN_OQCT", asked);
            company.Disconnect();
        }
    }
}
