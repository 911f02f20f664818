// The client's business partner screen (form type 134): the right click's "supplier score card" entry,
// picked for a partner without a card, opens a new score card prefilled with that partner.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class BusinessPartnerScoreCardMenuTests
    {
        private const string PartnerXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"BP134SSC\" FormType=\"134\" title=\"Business Partner Master Data\" mode=\"1\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OCRD\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"5\" type=\"16\" left=\"5\" top=\"5\" width=\"100\" height=\"14\"><specific><databind databound=\"1\" table=\"OCRD\" alias=\"CardCode\"/></specific></item>" +
            // The client's own items that the add-on's items are placed by.
            "<item uid=\"1470002109\" type=\"8\"/><item uid=\"1470002110\" type=\"16\"/><item uid=\"2013\" type=\"8\"/><item uid=\"2014\" type=\"16\"/>" +
            "<item uid=\"59\" type=\"8\"/><item uid=\"77\" type=\"16\"/><item uid=\"52\" type=\"16\"/>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void TheScoreCardEntryOpensANewCardOfThePartner()
        {
            Company company = FreshDatabase.Make("sbo_test_clientscreens_bpssc", "SupplierScoreCard", "CylaLia.GarveLio.Database.Tables.SupplierScoreCard", "Configuration", "QualityControl.Complaint", "QualityControl.QualityControlTest");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('S7', 'Steel Seven', 'S')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                string xml = PartnerXml;
                application.LoadBatchActions(ref xml);
                Gui.Form partner = application.Forms.Item("BP134SSC");
                Gui.DBDataSource ocrd = partner.DataSources.DBDataSources.Item("OCRD");
                // The screen shows the supplier S7.
                var conditions = (Gui.Conditions)application.CreateObject(Gui.BoCreatableObjectType.cot_Conditions);
                Gui.Condition condition = conditions.Add();
                condition.Alias = "CardCode";
                condition.Operation = Gui.BoConditionOperation.co_EQUAL;
                condition.CondVal = "S7";
                ocrd.Query(conditions);

                // The user picks the entry while the context menu is up.
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == "BP134SSC")
                        run.Invoke(null, new object[] { application, "menu", new List<string> { "SSCcm", "BP134SSC" } });
                };
                run.Invoke(null, new object[] { application, "rclick", new List<string> { "BP134SSC", "5" } });

                Gui.Form card = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_SupplierSC", card.TypeEx);
                Assert.Equal("S7", ((Gui.EditText)card.Items.Item("bpcEdt").Specific).Value);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
