// The client's sales order (form type 139): a right click on a line of a saved open order offers the
// add-on's entries (manufacturing orders for the document, assign the line to an order, the MRP
// relation map) and, for an item that heads a bill of materials, the creation of an order for the
// line; the entries are gone again once the menu closes.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class SalesOrderLineRightClickTests
    {
        private const string OrderXml =
            "<Application><forms><action type=\"add\"><form uid=\"SORC\" FormType=\"139\" title=\"Sales Order\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"ORDR\"/><datasource tablename=\"RDR1\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"4\" type=\"16\"><specific><databind databound=\"1\" table=\"ORDR\" alias=\"CardCode\"/></specific></item>" +
            "<item uid=\"40\" type=\"113\"><specific/></item><item uid=\"12\" type=\"16\"><specific/></item><item uid=\"13\" type=\"8\"><specific/></item>" +
            "<item uid=\"46\" type=\"16\"><specific/></item><item uid=\"86\" type=\"8\"><specific/></item><item uid=\"138\" type=\"99\"><specific/></item>" +
            "<item uid=\"38\" type=\"127\" left=\"5\" top=\"40\" width=\"500\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"1\" type=\"16\" title=\"Item\"><databind databound=\"1\" table=\"RDR1\" alias=\"ItemCode\"/></column>" +
            "<column uid=\"U_Revision\" type=\"16\" title=\"Revision\"><databind databound=\"1\" table=\"RDR1\" alias=\"U_Revision\"/></column>" +
            "<column uid=\"U_RevisionName\" type=\"16\" title=\"Revision name\"><databind databound=\"1\" table=\"RDR1\" alias=\"U_RevisionName\"/></column>" +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void ARightClickOnALineOfAnItemWithABillOffersItsManufacturingOrderEntries()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_sapmrp_sorclick", new[] { "ORDR", "RDR1", "OADP" }, "BillOfMaterials", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"CardCode\", \"DocStatus\") VALUES (5, 5, 'C1', 'O')");
                rs.DoQuery("INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\", \"InvQty\", \"WhsCode\", \"ShipDate\", \"U_DelTime\", \"U_RecDate\", \"U_RecTime\") " +
                    "VALUES (5, 0, 'FG', 3, 3, '01', '2027-01-20', 1000, '2027-01-10', 800)");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('FG', 'FG', 'FG')");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                string xml = OrderXml;
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("SORC");
                foreach (string table in new[] { "ORDR", "RDR1" })
                {
                    var conditions = (Gui.Conditions)application.CreateObject(Gui.BoCreatableObjectType.cot_Conditions);
                    Gui.Condition condition = conditions.Add();
                    condition.Alias = "DocEntry";
                    condition.Operation = Gui.BoConditionOperation.co_EQUAL;
                    condition.CondVal = "5";
                    form.DataSources.DBDataSources.Item(table).Query(conditions);
                }
                ((Gui.Matrix)form.Items.Item("38").Specific).LoadFromDataSource();
                form.Mode = Gui.BoFormMode.fm_OK_MODE;

                Gui.MenuItem data = application.Menus.Item("1280");
                var offered = new List<string>();
                Gui.RightClickEventHandler look = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID)
                        foreach (string entry in new[] { "morCrtDoc", "asgnMorC1", "shwMRLM", "morCrtId" })
                            if (data.SubMenus.Exists(entry)) offered.Add(entry);
                };
                application.RightClickEvent += look;
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "38", "1", "1" } });
                application.RightClickEvent -= look;
                // The user's next action closes the menu.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "forms", new List<string>() });

                Assert.Equal(new[] { "morCrtDoc", "asgnMorC1", "shwMRLM", "morCrtId" }, offered);
                Assert.False(data.SubMenus.Exists("morCrtId"));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
