// The client's item master data screen (form type 150): on a shown item the right-click entry "display item
// costing" opens the hidden item costing list (the update file's HdnItcTbx) on the item's costings only, and
// the costing picked asks for the item costing screen.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemMasterDataItemCostingPickTests
    {
        // The client's own items the add-on's items are placed by, and its warehouse matrix with the dimension columns.
        private const string ItemMasterXml =
            "<Application><forms><action type=\"add\"><form uid=\"IMDITC\" FormType=\"150\" ObjectType=\"4\" title=\"Item Master Data\" mode=\"1\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OITM\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"76\" type=\"8\"/><item uid=\"80\" type=\"16\"/><item uid=\"1320002069\" type=\"99\"/>" +
            "<item uid=\"1320002076\" type=\"8\"/><item uid=\"1320002074\" type=\"16\"/><item uid=\"94\" type=\"8\"/><item uid=\"104\" type=\"16\"/>" +
            "<item uid=\"1470002294\" type=\"121\" top=\"300\"/><item uid=\"206\" type=\"8\"/>" +
            "<item uid=\"1880000005\" type=\"8\" top=\"200\"/><item uid=\"1880000006\" type=\"16\" top=\"200\"/>" +
            "<item uid=\"28\" type=\"127\"><specific><columns><action type=\"add\">" +
            "<column uid=\"U_OcrCode\" type=\"16\"/><column uid=\"U_OcrCode2\" type=\"16\"/><column uid=\"U_OcrCode3\" type=\"16\"/>" +
            "<column uid=\"U_OcrCode4\" type=\"16\"/><column uid=\"U_OcrCode5\" type=\"16\"/><column uid=\"U_ProjectCode\" type=\"16\"/>" +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void TheItemsCostingPickedAsksForTheItemCostingScreen()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_itc", "Costing.ItemCosting");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_CostCategoryCode\") VALUES " +
                    "('CAKE000', 'CAKE000', 'CAKE', '000'), ('PIE000', 'PIE000', 'PIE', '000')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string xml = ItemMasterXml;
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("IMDITC");
                form.DataSources.DBDataSources.Item("OITM").SetValue("ItemCode", 0, "CAKE");

                // With pickers shown, the right-click entry opens the hidden list on the item's code.
                application.Menus.Item("15883").Checked = true;
                Gui.RightClickEventHandler entry = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && application.Menus.Exists("HdnItcCst")) application.ActivateMenuItem("HdnItcCst");
                };
                application.RightClickEvent += entry;
                Run(application, "rclick", "IMDITC", "80");
                application.RightClickEvent -= entry;
                Assert.Equal("CAKE", form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx);
                string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_CITC\" FatherUID=\"4352\" String=\"Item Costing\"/></action></Menus></Application>";
                application.LoadBatchActions(ref menus);
                int asked = 0;
                application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
                {
                    bubble = true;
                    if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_CITC") asked++;
                };

                // Another item's costing is not in the list; the item's own asks for the item costing screen
                // (behind the licence check) and the hidden field is cleared.
                Run(application, "choose", "IMDITC", "HdnItcTbx", "PIE000");
                Assert.Equal(0, asked);
                Run(application, "choose", "IMDITC", "HdnItcTbx", "CAKE000");
                Assert.Equal(1, asked);
                Assert.Equal(string.Empty, form.DataSources.UserDataSources.Item("HdnItmCst").ValueEx);
            }
            finally
            {
                company.Disconnect();
            }
        }

        private static void Run(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }
    }
}
