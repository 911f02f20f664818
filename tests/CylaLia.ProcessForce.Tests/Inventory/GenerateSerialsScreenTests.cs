// Serial numbers for a document line: a goods receipt PO (form 143, opened from the client's menu) of a serial managed
// item is added, the client's serial numbers screen (form 21) opens with its line, and behind the licence check of
// its Create button the add-on's generator screen opens for the selected line; its Generate button writes the serials
// of the item's serial template into the screen's serial matrix, each into the new empty row the client gives after a
// serial. On a database of its own (001's item details and serial template tables).
using System.Reflection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    public class GenerateSerialsScreenTests
    {
        const string Database = "sbo_test_inventory_genser";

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
        public void GenerateWritesTheTemplatesSerialsIntoTheLine()
        {
            var company = FreshDatabase.Make(Database, "ItemDetails", "SerialTemplate");
            Sql("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V17', 'Vendor', 'S')");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManSerNum\") VALUES ('SER17', 'Serial item', 'Y')");
            Sql("INSERT INTO \"@DORBEFEN_OSTM\" (\"Code\", \"Name\", \"U_DistTempl\", \"U_DistCntr\", \"U_MnfTempl\", \"U_LotTempl\") VALUES ('SN17', 'SN17', 'SN-%Counter%', 4, 'M', 'L')");
            Sql("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_SrlTmpl\") VALUES ('1', '1', 'SER17', 'SN17')");
            var user = new ClientUser();
            user.Do("menu", "2306");
            user.Do("set", "143", "4", "V17");
            user.Do("rclick", "143", "38");
            user.Do("menu", "1292");
            user.Do("cell", "143", "38", "1", "1", "SER17");
            user.Do("cell", "143", "38", "11", "1", "2");
            user.Do("cell", "143", "38", "24", "1", "01");
            user.Do("press", "143", "1");
            Form serials = user.Form("21");
            user.Do("press", "21", "43", "1");

            // Behind the licence check of the Create button (44).
            var handlerType = Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.SAP.BatchSelector.SerialsSelectorEventHandler");
            handlerType.GetMethod("OpenBatchCreator", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(System.Activator.CreateInstance(handlerType, true), new object[] { new PItemEvent(serials.UniqueID, new ItemEvent()) });
            string generator = serials.DataSources.UserDataSources.Item("ChildUID").Value;
            Assert.Equal("SER17", user.Application.Forms.Item(generator).DataSources.UserDataSources.Item("ItemCode").Value);

            user.Do("press", generator, "18");
            var column = ((Matrix)serials.Items.Item("3").Specific).Columns.Item("54");
            Assert.Equal("SN-5 SN-6", column.Cells.Item(1).Specific.Value + " " + column.Cells.Item(2).Specific.Value);
            company.Disconnect();
        }
    }
}
