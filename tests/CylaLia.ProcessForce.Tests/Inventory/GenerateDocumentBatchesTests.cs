// Batch numbers for a document's lines: the Generate Batches entry of a goods receipt PO's right-click
// menu (form 143, opened from the client's menu) reads its batch managed lines, the client's batch numbers
// screen (form 41) opens with them, and each line gets a batch row numbered from the item's batch template, its quantity, and the
// general settings' default batch and QC status. On a database of its own (001's item details, batch
// template and general settings tables).
using System.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    public class GenerateDocumentBatchesTests
    {
        const string Database = "sbo_test_inventory_docbtch";

        /// <summary>A goods receipt PO from the client's menu with a line of the item.</summary>
        static ClientUser Document(string item, string quantity)
        {
            var user = new ClientUser();
            user.Do("menu", "2306");
            user.Do("rclick", "143", "38");
            user.Do("menu", "1292");
            user.Do("cell", "143", "38", "1", "1", item);
            user.Do("cell", "143", "38", "11", "1", quantity);
            user.Do("cell", "143", "38", "24", "1", "01");
            return user;
        }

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
            var user = Document("BAT21", "4");
            Form document = user.Form("143");

            // Behind the licence check of the right-click entry.
            var handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling.BatchGeneratorMenuEventHandler");
            var click = new MenuEvent();
            typeof(MenuEvent).GetProperty("MenuUID").SetValue(click, "DORBEFEN_GenerateBatches");
            var menuEvent = new PMenuEvent(click, document);
            handlerType.GetMethod("OnMenuClickAfter").Invoke(System.Activator.CreateInstance(handlerType, true), new object[] { menuEvent, true });

            var batchRows = (Matrix)user.Form("41").Items.Item("3").Specific;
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
            Sql("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V21', 'Vendor', 'S')", database);
            var user = Document("BAT21G", "5");
            user.Do("set", "143", "4", "V21");
            user.Do("press", "143", "1");
            Form batches = user.Form("41");
            // Selected without a click: the setup handler's row click (BatchesSetup) stops on Marshal.ReleaseComObject under Mono.
            ((Matrix)batches.Items.Item("35").Specific).SelectRow(1, true, false);

            var handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.BatchSelector.BachSelectorEventHandler");
            handlerType.GetMethod("OpenBatchCreator", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(System.Activator.CreateInstance(handlerType, true), new object[] { new PItemEvent(batches.UniqueID, new ItemEvent()) });
            var generator = user.Application.Forms.Item(batches.DataSources.UserDataSources.Item("ChildUID").Value).DataSources.UserDataSources;
            Assert.Equal("BAT21G", generator.Item("ItemCode").Value);
            Assert.Equal("5", generator.Item("Qty").ValueEx);
            company.Disconnect();
        }
    }
}
