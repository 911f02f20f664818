// The client's item master data screen (form type 150): on load its handler adds the add-on's controls
// (form update file) and the costing folder; ticking "requirements" then ticks "shortages" too.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class ItemMasterDataShortageTests
    {
        // The client's own items the add-on's items are placed by, and its warehouse matrix with the dimension columns.
        private const string ItemMasterXml =
            "<Application><forms><action type=\"add\"><form uid=\"CALIMD\" FormType=\"150\" ObjectType=\"4\" title=\"Item Master Data\">" +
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
        public void TickingRequirementsTicksShortages()
        {
            FreshDatabase.Make("sbo_test_clientscreens_imd");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            string xml = ItemMasterXml;
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("CALIMD");
            // The costing folder opens the pane of the add-on's costing controls.
            Assert.Equal(10001, ((Gui.Folder)form.Items.Item("CostTab").Specific).Pane);

            // The user ticks "requirements" ("set CALIMD preqts Y").
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { "CALIMD", "preqts", "Y" } });

            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.True(((Gui.CheckBox)form.Items.Item("shtrcts").Specific).Checked);
        }
    }
}
