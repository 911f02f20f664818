// The client's warehouses screen (form type 62): after a warehouse is added, its data handler brings the
// item details' inventory lines (one per revision and warehouse) in step with the items' warehouses; a save
// that switches the warehouse's bin locations on or off asks for the add-on's menus to be rebuilt.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ClientScreens
{
    public class WarehouseAddInventoryLinesTests
    {
        private const string Database = "sbo_test_clientscreens_whs";

        static WarehouseAddInventoryLinesTests() => FreshDatabase.Make(Database, "ItemDetails");

        private const string WarehouseXml =
            "<Application><forms><action type=\"add\"><form uid=\"{0}\" FormType=\"62\" ObjectType=\"64\" title=\"Warehouses\" mode=\"{1}\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OWHS\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\"><item uid=\"1\" type=\"4\"/><item uid=\"42\" type=\"8\"/><item uid=\"41\" type=\"16\"/></action></items>" +
            "</form></action></forms></Application>";

        [Fact]
        public void AnAddedWarehouseGetsItsInventoryLinesAndAGoneOneLosesThem()
        {
            // Item A1's revision R1 has lines for W1 (with its stock limit) and W9, which the item no longer has;
            // the client's add of warehouse W2 gave the item its OITW row.
            Sql("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('A1', 'A1', 'A1')",
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\") VALUES ('A1', 1, 'R1')",
                "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\") VALUES ('A1', 'W1'), ('A1', 'W2')",
                "INSERT INTO \"@DORBEFEN_IDT13\" (\"Code\", \"LineId\", \"U_RevisionCode\", \"U_WhsCode\", \"U_MinStock\") VALUES ('A1', 1, 'R1', 'W1', 5), ('A1', 2, 'R1', 'W9', 0)");
            Gui.Application application = Open("WHS62", "3");
            application.Forms.Item("WHS62").DataSources.DBDataSources.Item("OWHS").SetValue("WhsCode", 0, "W2");

            Press(application, "WHS62");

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

        [Theory]
        [InlineData("Y", true)]
        [InlineData("N", false)]
        public void ASaveThatSwitchesBinLocationsAsksForTheMenusRebuild(string binsAfterSave, bool rebuild)
        {
            string warehouse = "B" + binsAfterSave;
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\", \"BinActivat\") VALUES ('" + warehouse + "', 'Main', 'N')");
            Gui.Application application = Open("WHSB" + binsAfterSave, "2");
            application.Forms.Item("WHSB" + binsAfterSave).DataSources.DBDataSources.Item("OWHS").SetValue("WhsCode", 0, warehouse);
            application.Forms.Item("WHSB" + binsAfterSave).DataSources.DBDataSources.Item("OWHS").SetValue("BinActivat", 0, binsAfterSave);
            bool? asked = null;
            // The client saves the warehouse between the add-on's before and after handlers.
            application.FormDataEvent += (ref Gui.BusinessObjectInfo info, out bool bubble) =>
            {
                bubble = true;
                if (!info.BeforeAction) asked = (bool)typeof(CylaLia.ProcessForce.UI.Events.SAP.Warehouses.WarehousesDataEventHandler).GetField("RebuildMenu", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            };

            Press(application, "WHSB" + binsAfterSave);

            Assert.Equal(rebuild, asked);
        }

        private static Gui.Application Open(string uid, string mode)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            string xml = string.Format(WarehouseXml, uid, mode);
            application.LoadBatchActions(ref xml);
            return application;
        }

        private static void Press(Gui.Application application, string uid) =>
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "press", new List<string> { uid, "1" } });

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
