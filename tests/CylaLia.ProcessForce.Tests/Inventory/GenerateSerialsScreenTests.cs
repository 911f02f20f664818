// Serial numbers for a document line: the client's Batch/Serial Numbers entry on a goods receipt PO
// (form 143) reads its serial managed lines, the client's serial numbers screen (form 21) opens with
// them, and behind the licence check of its Create button the add-on's generator screen opens for the
// selected line; its Generate button writes the serials of the item's serial template into the
// screen's serial matrix. On a database of its own (001's item details and serial template tables).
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
    public class GenerateSerialsScreenTests
    {
        const string Database = "sbo_test_inventory_genser";

        const string DocumentXml =
            "<Application><forms><action type=\"add\"><form uid=\"GR143s17bat\" FormType=\"143\" title=\"Goods Receipt PO\" mode=\"3\">" +
            "<items><action type=\"add\"><item uid=\"10000330\" type=\"4\"/><item uid=\"38\" type=\"127\" left=\"5\" top=\"100\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"1\" type=\"16\"/><column uid=\"10002117\" type=\"16\"/><column uid=\"110\" type=\"16\"/>" +
            "<column uid=\"U_Classification\" type=\"16\"/><column uid=\"U_Revision\" type=\"16\"/><column uid=\"U_RevisionName\" type=\"16\"/>" +
            "</action></columns></specific></item></action></items></form></action></forms></Application>";

        // The client's serial numbers screen: the document's lines (43, over SBDR) and the serials of the selected line (3).
        const string SerialScreenXml =
            "<Application><forms><action type=\"add\"><form uid=\"SN21s17bat\" FormType=\"21\" title=\"Serial Numbers\" mode=\"3\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"SBDR\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\"><item uid=\"1\" type=\"4\" left=\"5\" top=\"300\" width=\"65\" height=\"19\"/>" +
            "<item uid=\"43\" type=\"127\" left=\"5\" top=\"10\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"0\" type=\"16\"/><column uid=\"36\" type=\"16\"/></action></columns></specific></item>" +
            "<item uid=\"3\" type=\"127\" left=\"5\" top=\"150\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"1\" type=\"16\"/><column uid=\"54\" type=\"16\"/><column uid=\"53\" type=\"16\"/>" +
            "<column uid=\"U_Revision\" type=\"16\"/><column uid=\"U_RevisionDesc\" type=\"16\"/>" +
            "</action></columns></specific></item></action></items></form></action></forms></Application>";

        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void GenerateWritesTheTemplatesSerialIntoTheLine()
        {
            var company = FreshDatabase.Make(Database, "ItemDetails", "SerialTemplate");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('SER17', 'Serial item', 'Y')");
            Sql("INSERT INTO \"@DORBEFEN_OSTM\" (\"Code\", \"Name\", \"U_DistTempl\", \"U_DistCntr\", \"U_MnfTempl\", \"U_LotTempl\") VALUES ('SN17', 'SN17', 'SN-%Counter%', 4, 'M', 'L')");
            Sql("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_SrlTmpl\") VALUES ('1', '1', 'SER17', 'SN17')");
            // The client's own rows of the serial numbers screen.
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            MethodInfo run = typeof(Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            string xml = DocumentXml;
            application.LoadBatchActions(ref xml);
            var lines = (Matrix)application.Forms.Item("GR143s17bat").Items.Item("38").Specific;
            lines.AddRow(1);
            lines.Columns.Item("1").Cells.Item(1).Specific.Value = "SER17";
            lines.Columns.Item("10002117").Cells.Item(1).Specific.Value = "1";
            lines.Columns.Item("110").Cells.Item(1).Specific.Value = "0";
            // A goods receipt PO's right click (its context menu initializer) disables this entry of the one client a
            // test run shares; a client started anew has it enabled.
            application.Menus.Item("5896").Enabled = true;
            run.Invoke(null, new object[] { application, "menu", new List<string> { "5896", "GR143s17bat" } });

            xml = SerialScreenXml;
            application.LoadBatchActions(ref xml);
            Form serials = application.Forms.Item("SN21s17bat");
            DBDataSource sbdr = serials.DataSources.DBDataSources.Item("SBDR");
            if (sbdr.Size == 0) sbdr.InsertRecord(0);
            sbdr.SetValue("ItemCode", 0, "SER17");
            sbdr.SetValue("DocQuan", 0, "1");
            sbdr.SetValue("TotalCreat", 0, "0");
            sbdr.SetValue("LineNum", 0, "0");
            sbdr.SetValue("WhseCode", 0, "01");
            var docLines = (Matrix)serials.Items.Item("43").Specific;
            docLines.AddRow(1);
            docLines.Columns.Item("36").Cells.Item(1).Specific.Value = "0";
            ((Matrix)serials.Items.Item("3").Specific).AddRow(1);
            docLines.SelectionMode = BoMatrixSelect.ms_Single;
            docLines.Columns.Item("0").Cells.Item(1).Click();

            // Behind the licence check of the Create button (44).
            var handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.BatchSelector.SerialsSelectorEventHandler");
            handlerType.GetMethod("OpenBatchCreator", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(System.Activator.CreateInstance(handlerType, true), new object[] { new PItemEvent("SN21s17bat", new ItemEvent()) });
            string generator = serials.DataSources.UserDataSources.Item("ChildUID").Value;
            Assert.Equal("SER17", application.Forms.Item(generator).DataSources.UserDataSources.Item("ItemCode").Value);

            run.Invoke(null, new object[] { application, "press", new List<string> { generator, "18" } });
            Assert.Equal("SN-5", ((Matrix)serials.Items.Item("3").Specific).Columns.Item("54").Cells.Item(1).Specific.Value);
            company.Disconnect();
        }
    }
}
