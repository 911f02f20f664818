using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The sales order screen (client form 139): choosing the customer in its list fills the
    /// delivery time field the add-on adds (delTimeE) with the customer's delivery time slot
    /// (U_DelTimeSlot of the business partner), on a database of its own.
    /// </summary>
    public class SalesOrderCustomerDeliveryTimeTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pick_sodeltime";
        readonly Company company;

        public SalesOrderCustomerDeliveryTimeTests()
        {
            // The user fields the database install adds to the customer (its delivery time slot) and the order.
            company = FreshDatabase.MakeWithUserFields("sbo_test_pick_sodeltime", new[] { "OCRD", "ORDR" }, "Configuration");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var sql = new NpgsqlCommand("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\", \"U_DelTimeSlot\") VALUES ('C-DT', 'Customer', 'C', 930)", db))
                    sql.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ChoosingTheCustomerFillsItsDeliveryTime()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            string uid = "SO" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string xml = "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"139\" title=\"Sales Order\">" +
                "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"ORDR\"/></action></dbdatasources></datasources>" +
                "<ChooseFromListCollection><action type=\"add\"><ChooseFromList UniqueID=\"2\" ObjectType=\"2\" MultiSelection=\"0\"/></action></ChooseFromListCollection>" +
                "<items><action type=\"add\">" +
                "<item uid=\"4\" type=\"16\"><specific ChooseFromListUID=\"2\" ChooseFromListAlias=\"CardCode\"><databind databound=\"1\" table=\"ORDR\" alias=\"CardCode\"/></specific></item>" +
                "<item uid=\"40\" type=\"113\"><specific/></item>" +
                "<item uid=\"12\" type=\"16\"><specific/></item><item uid=\"13\" type=\"8\"><specific/></item>" +
                "<item uid=\"46\" type=\"16\"><specific/></item><item uid=\"86\" type=\"8\"><specific/></item>" +
                "<item uid=\"138\" type=\"99\"><specific/></item><item uid=\"38\" type=\"127\"><specific/></item>" +
                "</action></items></form></action></forms></Application>";
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            Gui.Form form = ConnectionHolder.Application.Forms.Item(uid);

            // The user picks the customer in the list of the customer code field.
            Type choosing = typeof(Gui.Form).Assembly.GetType("SAPbouiCOM.Choosing");
            choosing.GetMethod("Choose", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form, form.Items.Item("4"), string.Empty, 0, "C-DT" });

            Assert.Equal("0930", ((Gui.EditText)form.Items.Item("delTimeE").Specific).Value);
        }
    }
}
