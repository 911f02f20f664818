// The client's warehouses screen (form type 62, from its menu or opened with a warehouse): after a warehouse is added, its data handler brings the
// item details' inventory lines (one per revision and warehouse) in step with the items' warehouses; a save
// that switches the warehouse's bin locations on or off asks for the add-on's menus to be rebuilt. An item added
// (Item Master Data) after the warehouses gets a warehouse line of each.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class WarehouseAddInventoryLinesTests
    {
        private const string Database = "sbo_test_clientscreens_whs";

        static WarehouseAddInventoryLinesTests() => FreshDatabase.Make(Database, "ItemDetails");

        [Fact]
        public void AnAddedWarehouseGetsItsInventoryLinesAndAGoneOneLosesThem()
        {
            // Item A1's revision R1 has lines for W1 (with its stock limit) and W9, which the item no longer has;
            // the client's add of warehouse W2 gave the item its OITW row.
            Sql("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('A1', 'A1', 'A1')",
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\") VALUES ('A1', 1, 'R1')",
                "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\") VALUES ('A1', 'W1'), ('A1', 'W2')",
                "INSERT INTO \"@DORBEFEN_IDT13\" (\"Code\", \"LineId\", \"U_RevisionCode\", \"U_WhsCode\", \"U_MinStock\") VALUES ('A1', 1, 'R1', 'W1', 5), ('A1', 2, 'R1', 'W9', 0)");
            var user = new ClientUser();
            user.Do("menu", "11265");
            string form = user.Form("62").UniqueID;
            user.Do("set", form, "5", "W2");
            user.Do("set", form, "7", "Second");

            user.Do("press", form, "1");

            var lines = new List<string>();
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand("SELECT \"U_RevisionCode\", \"U_WhsCode\", CAST(\"U_MinStock\" AS integer), \"LineId\" FROM \"@DORBEFEN_IDT13\" WHERE \"Code\" = 'A1' ORDER BY \"U_WhsCode\"", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read()) lines.Add(string.Join(" ", Enumerable.Range(0, 4).Select(i => System.Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            }
            Assert.Equal(new[] { "R1 W1 5 1", "R1 W2 0 2" }, lines);
        }

        [Fact]
        public void AnItemAddedAfterTheWarehousesHasTheirWarehouseLines()
        {
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('I1', 'One'), ('I2', 'Two')");
            var user = new ClientUser();
            user.Do("menu", "3073");
            string form = user.Form("150").UniqueID;
            user.Do("menu", "1282");
            user.Do("set", form, "5", "NEW1");
            user.Do("set", form, "7", "New item");

            user.Do("press", form, "1");

            var lines = new List<string>();
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand("SELECT \"WhsCode\" FROM \"OITW\" WHERE \"ItemCode\" = 'NEW1' AND \"WhsCode\" IN ('I1', 'I2') ORDER BY 1", connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read()) lines.Add(reader.GetString(0));
            }
            Assert.Equal(new[] { "I1", "I2" }, lines);
        }

        [Theory]
        [InlineData("Y", true)]
        [InlineData("N", false)]
        public void ASaveThatSwitchesBinLocationsAsksForTheMenusRebuild(string binsAfterSave, bool rebuild)
        {
            string warehouse = "B" + binsAfterSave;
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('" + warehouse + "', 'Main', 'N')");
            var user = new ClientUser();
            Gui.Application application = user.Application;
            // The warehouse as the program opens it, changed by the user.
            Gui.Form form = application.OpenForm(Gui.BoFormObjectEnum.fo_Warehouses, "", warehouse);
            form.DataSources.DBDataSources.Item("OWHS").SetValue("BinActivat", 0, binsAfterSave);
            user.Do("set", form.UniqueID, "7", "Main " + binsAfterSave);
            bool? asked = null;
            // The client saves the warehouse between the add-on's before and after handlers.
            application.FormDataEvent += (ref Gui.BusinessObjectInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction) asked = (bool)typeof(CylaLia.ProcessForce.UI.Events.SAP.Warehouses.WarehousesDataEventHandler).GetField("RebuildMenu", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            };

            user.Do("press", form.UniqueID, "1");

            Assert.Equal(rebuild, asked);
        }

        private static void Sql(params string[] statements)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                foreach (string sql in statements)
                    using (var command = new NpgsqlCommand(sql, connection))
                        command.ExecuteNonQuery();
            }
        }
    }
}
