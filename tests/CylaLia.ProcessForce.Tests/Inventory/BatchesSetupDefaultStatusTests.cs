// The client's batch number setup screen (form 41): a batch number typed into a batch row takes the
// general settings' default batch status and QC status of the client's receipt documents
// (@DORBEFEN_CONFIG U_SapDfBS "R", released, and U_SapDfQCS). On a database of its own.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbouiCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    public class BatchesSetupDefaultStatusTests
    {
        const string Database = "sbo_test_inventory_btchdef";

        // The client's screen: the document's lines (35) and the batches of the selected line (3).
        const string SetupScreenXml =
            "<Application><forms><action type=\"add\"><form uid=\"BS41s20bat\" FormType=\"41\" title=\"Batch Number Setup\" mode=\"3\">" +
            "<items><action type=\"add\"><item uid=\"7\" type=\"8\" left=\"5\" top=\"5\" width=\"80\" height=\"14\"/>" +
            "<item uid=\"35\" type=\"127\" left=\"5\" top=\"30\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"0\" type=\"16\"/><column uid=\"1\" type=\"16\"/></action></columns></specific></item>" +
            "<item uid=\"3\" type=\"127\" left=\"5\" top=\"150\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"2\" type=\"16\"/>" +
            "<column uid=\"9\" type=\"113\"><ValidValues><action type=\"add\"><ValidValue value=\"0\" description=\"Released\"/>" +
            "<ValidValue value=\"1\" description=\"Not Accessible\"/><ValidValue value=\"2\" description=\"Locked\"/></action></ValidValues></column>" +
            "<column uid=\"U_QCStatus\" type=\"113\"><ValidValues><action type=\"add\"><ValidValue value=\"P\" description=\"Passed\"/>" +
            "<ValidValue value=\"I\" description=\"Inspection\"/></action></ValidValues></column>" +
            "</action></columns></specific></item></action></items></form></action></forms></Application>";

        [Fact]
        public void ATypedBatchNumberTakesTheDefaultStatuses()
        {
            var company = FreshDatabase.Make(Database, "Configuration");
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_SapDfBS\" = 'R', \"U_SapDfQCS\" = 'I'", connection))
                    command.ExecuteNonQuery();
            }
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            MethodInfo run = typeof(Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            string xml = SetupScreenXml;
            application.LoadBatchActions(ref xml);
            var batches = (Matrix)application.Forms.Item("BS41s20bat").Items.Item("3").Specific;
            batches.AddRow(1);
            batches.Columns.Item("9").Cells.Item(1).Specific.Select("2", BoSearchKey.psk_ByValue);

            run.Invoke(null, new object[] { application, "cell", new List<string> { "BS41s20bat", "3", "2", "1", "B-20-1" } });
            Assert.Equal("0", batches.Columns.Item("9").Cells.Item(1).Specific.Value);
            Assert.Equal("I", batches.Columns.Item("U_QCStatus").Cells.Item(1).Specific.Value);
            company.Disconnect();
        }
    }
}
