// Batch numbers for a document's lines: the Generate Batches entry of a goods receipt PO's right-click
// menu (form 143) reads its batch managed lines, the client's batch numbers screen (form 41) opens with
// them, and each line gets a batch row numbered from the item's batch template, its quantity, and the
// general settings' default batch and QC status. On a database of its own (001's item details, batch
// template and general settings tables).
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
    public class GenerateDocumentBatchesTests
    {
        const string Database = "sbo_test_inventory_docbtch";

        static string DocumentXml(string uid) =>
            "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"143\" title=\"Goods Receipt PO\" mode=\"3\">" +
            "<items><action type=\"add\"><item uid=\"10000330\" type=\"4\"/><item uid=\"38\" type=\"127\" left=\"5\" top=\"100\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"1\" type=\"16\"/><column uid=\"10002117\" type=\"16\"/><column uid=\"110\" type=\"16\"/><column uid=\"U_Classification\" type=\"16\"/>" +
            "<column uid=\"U_Revision\" type=\"16\"/><column uid=\"U_RevisionName\" type=\"16\"/>" +
            "</action></columns></specific></item></action></items></form></action></forms></Application>";

        static string ObtnColumn(string uid, string alias, int type = 16, string values = "")
        {
            return "<column uid=\"" + uid + "\" type=\"" + type + "\"><databind databound=\"1\" table=\"OBTN\" alias=\"" + alias + "\"/>" + values + "</column>";
        }

        // The client's batch numbers screen: the document's lines (35, over SBDR) and the batches of the selected line (3).
        static string BatchScreenXml(string uid) =>
            "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"41\" title=\"Batch Number Setup\" mode=\"3\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"SBDR\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\"><item uid=\"1\" type=\"4\" left=\"5\" top=\"300\" width=\"65\" height=\"19\"/>" +
            "<item uid=\"7\" type=\"8\" left=\"5\" top=\"5\" width=\"80\" height=\"14\"/><item uid=\"234000002\" type=\"113\" left=\"100\" top=\"300\" width=\"80\" height=\"14\"/>" +
            "<item uid=\"35\" type=\"127\" left=\"5\" top=\"30\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            "<column uid=\"0\" type=\"16\"/><column uid=\"38\" type=\"16\"/></action></columns></specific></item>" +
            "<item uid=\"3\" type=\"127\" left=\"5\" top=\"150\" width=\"400\" height=\"100\"><specific><columns><action type=\"add\">" +
            ObtnColumn("2", "DistNumber") + ObtnColumn("5", "Quantity") +
            ObtnColumn("9", "Status", 113, "<ValidValues><action type=\"add\"><ValidValue value=\"0\" description=\"Released\"/><ValidValue value=\"2\" description=\"Locked\"/></action></ValidValues>") +
            ObtnColumn("10", "ExpDate") + ObtnColumn("U_ConsDate", "U_ConsDate") + ObtnColumn("U_InDate", "U_InDate") + ObtnColumn("U_SupNumber", "U_SupNumber") +
            ObtnColumn("U_LstInDate", "U_LstInDate") + ObtnColumn("U_NxtInDate", "U_NxtInDate") + ObtnColumn("U_WCoDate", "U_WCoDate") + ObtnColumn("U_WExDate", "U_WExDate") +
            ObtnColumn("U_ExpiryTime", "U_ExpiryTime") +
            ObtnColumn("U_QCStatus", "U_QCStatus", 113, "<ValidValues><action type=\"add\"><ValidValue value=\"P\" description=\"Passed\"/><ValidValue value=\"I\" description=\"Inspection\"/></action></ValidValues>") +
            ObtnColumn("U_RevisionDesc", "U_RevisionDesc") + ObtnColumn("U_Revision", "U_Revision") + ObtnColumn("U_Origin", "U_Origin") + ObtnColumn("U_BestBefDate", "U_BestBefDate") +
            "</action></columns></specific></item></action></items></form></action></forms></Application>";

        static void Sql(string sql, string database = Database)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void GenerateBatchesGivesEachLineABatchFromTheItemsTemplate()
        {
            var company = FreshDatabase.Make(Database, "ItemDetails", "BatchTemplate", "Configuration");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('BAT21', 'Batch item', 'Y')");
            Sql("INSERT INTO \"@DORBEFEN_OBTM\" (\"Code\", \"Name\", \"U_TemplateName\", \"U_Template\", \"U_Counter\", \"U_SuppTemplate\", \"U_SuppCounter\") VALUES ('BT21', 'BT21', 'BT21', 'B-%ItemCode%-%Counter%', 7, 'S', 0)");
            Sql("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_BtchTmpl\", \"U_DftOrigin\") VALUES ('1', '1', 'BAT21', 'BT21', 'PL')");
            Sql("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_SapDfBS\" = 'R', \"U_SapDfQCS\" = 'I'");
            // The client's own rows of the batch numbers screen.
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            string xml = DocumentXml("GR143s21bat");
            application.LoadBatchActions(ref xml);
            Form document = application.Forms.Item("GR143s21bat");
            var lines = (Matrix)document.Items.Item("38").Specific;
            lines.AddRow(1);
            lines.Columns.Item("1").Cells.Item(1).Specific.Value = "BAT21";
            lines.Columns.Item("10002117").Cells.Item(1).Specific.Value = "4";

            // The screen the client opens for the document's batch column (the stand-in has none of its screens).
            xml = BatchScreenXml("BN41s21bat");
            application.LoadBatchActions(ref xml);
            Form batches = application.Forms.Item("BN41s21bat");
            DBDataSource sbdr = batches.DataSources.DBDataSources.Item("SBDR");
            if (sbdr.Size == 0) sbdr.InsertRecord(0);
            sbdr.SetValue("ItemCode", 0, "BAT21");
            sbdr.SetValue("DocQuan", 0, "4");
            sbdr.SetValue("TotalCreat", 0, "0");
            sbdr.SetValue("LineNum", 0, "0");
            ((Matrix)batches.Items.Item("35").Specific).AddRow(1);
            var batchRows = (Matrix)batches.Items.Item("3").Specific;
            batchRows.AddRow(1);

            // Behind the licence check of the right-click entry.
            var handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler");
            var click = new MenuEvent();
            typeof(MenuEvent).GetProperty("MenuUID").SetValue(click, "DORBEFEN_GenerateBatches");
            var menuEvent = new PMenuEvent(click, document);
            handlerType.GetMethod("OnMenuClickAfter").Invoke(System.Activator.CreateInstance(handlerType, true), new object[] { menuEvent, true });

            Assert.Equal("B-BAT21-8", batchRows.Columns.Item("2").Cells.Item(1).Specific.Value);
            Assert.Equal("4", batchRows.Columns.Item("5").Cells.Item(1).Specific.Value);
            Assert.Equal("0", batchRows.Columns.Item("9").Cells.Item(1).Specific.Value);
            Assert.Equal("I", batchRows.Columns.Item("U_QCStatus").Cells.Item(1).Specific.Value);
            Assert.Equal("PL", batchRows.Columns.Item("U_Origin").Cells.Item(1).Specific.Value);
            company.Disconnect();
        }
    
        // The batch numbers screen's Create button (36) opens, behind its licence check, the add-on's batch
        // generator screen for the selected line: its item and the line's quantity still without batches.
        [Fact]
        public void TheGeneratorScreenOpensForTheSelectedLine()
        {
            const string database = "sbo_test_inventory_genscr";
            var company = FreshDatabase.Make(database, "ItemDetails", "AdditionalBatchDetails");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('BAT21G', 'Batch item', 'Y')", database);
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            MethodInfo run = typeof(Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            string xml = DocumentXml("GR143s21gen");
            application.LoadBatchActions(ref xml);
            var lines = (Matrix)application.Forms.Item("GR143s21gen").Items.Item("38").Specific;
            lines.AddRow(1);
            lines.Columns.Item("1").Cells.Item(1).Specific.Value = "BAT21G";
            lines.Columns.Item("10002117").Cells.Item(1).Specific.Value = "5";
            lines.Columns.Item("110").Cells.Item(1).Specific.Value = "0";
            // A goods receipt PO's right click disables this entry of the one client a test run shares.
            application.Menus.Item("5896").Enabled = true;
            run.Invoke(null, new object[] { application, "menu", new System.Collections.Generic.List<string> { "5896", "GR143s21gen" } });

            xml = BatchScreenXml("BN41s21gen");
            application.LoadBatchActions(ref xml);
            Form batches = application.Forms.Item("BN41s21gen");
            DBDataSource sbdr = batches.DataSources.DBDataSources.Item("SBDR");
            if (sbdr.Size == 0) sbdr.InsertRecord(0);
            sbdr.SetValue("ItemCode", 0, "BAT21G");
            sbdr.SetValue("DocQuan", 0, "5");
            sbdr.SetValue("TotalCreat", 0, "0");
            sbdr.SetValue("LineNum", 0, "0");
            sbdr.SetValue("WhseCode", 0, "01");
            var docLines = (Matrix)batches.Items.Item("35").Specific;
            docLines.AddRow(1);
            docLines.Columns.Item("38").Cells.Item(1).Specific.Value = "0";
            // Selected without a click: the setup handler's row click (BatchesSetup) stops on Marshal.ReleaseComObject under Mono.
            docLines.SelectRow(1, true, false);

            var handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.BatchSelector.BachSelectorEventHandler");
            handlerType.GetMethod("OpenBatchCreator", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(System.Activator.CreateInstance(handlerType, true), new object[] { new PItemEvent("BN41s21gen", new ItemEvent()) });
            var generator = application.Forms.Item(batches.DataSources.UserDataSources.Item("ChildUID").Value).DataSources.UserDataSources;
            Assert.Equal("BAT21G", generator.Item("ItemCode").Value);
            Assert.Equal("5", generator.Item("Qty").ValueEx);
            company.Disconnect();
        }
    }
}
