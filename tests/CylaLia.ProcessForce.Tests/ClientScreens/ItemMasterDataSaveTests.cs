// The client's item master data screen (form type 150): its data handler gives an added item its item
// details (the first revision from the general settings, with the item's planning data; a copied item a copy
// of its source's) and, before an update, puts the item's preferred vendor among its preferred vendors as
// their default.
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
    public class ItemMasterDataSaveTests
    {
        private const string Database = "sbo_test_clientscreens_save";

        static ItemMasterDataSaveTests() => FreshDatabase.MakeWithUserFields(Database, new[] { "OITM", "OITB" }, "ItemDetails", "Configuration", "PreferredVendors", "BillOfMaterials");

        private const string ItemMasterXml =
            "<Application><forms><action type=\"add\"><form uid=\"{0}\" FormType=\"150\" ObjectType=\"4\" title=\"Item Master Data\" mode=\"{1}\">" +
            "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"OITM\"/></action></dbdatasources></datasources>" +
            "<items><action type=\"add\"><item uid=\"1\" type=\"4\"/>" +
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
        public void AnAddedItemGetsItsItemDetailsWithTheFirstRevision()
        {
            Sql("UPDATE \"@DORBEFEN_CONFIG\" SET \"U_RevCode\" = 'R00', \"U_RevName\" = 'First'");
            Gui.Application application = Open("IMDADD", "3");
            var item = application.Forms.Item("IMDADD").DataSources.DBDataSources.Item("OITM");
            foreach (var value in new Dictionary<string, string> { { "ItemCode", "CAKE" }, { "PlaningSys", "M" }, { "LeadTime", "7" }, { "MinOrdrQty", "2.5" }, { "ByWh", "N" } })
                item.SetValue(value.Key, 0, value.Value);

            RaiseAdded(application, "IMDADD");

            Assert.Equal(new[] { "CAKE R00 First ACT Y Y Y M 7 2.5 N" }, Rows(
                "SELECT T0.\"U_ItemCode\", T1.\"U_Code\", T1.\"U_Description\", T1.\"U_Status\", T1.\"U_Default\", T1.\"U_IsMrpDefault\", T1.\"U_IsCostingDefault\", " +
                "T1.\"U_PlanningMethod\", T1.\"U_LeadTime\", CAST(T1.\"U_MinOrderQty\" AS float), T1.\"U_ManagInvByWhs\" FROM \"@DORBEFEN_OIDT\" T0 JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" WHERE T0.\"U_ItemCode\" = 'CAKE'"));
        }

        [Fact]
        public void ACopiedItemGetsACopyOfItsSourcesItemDetails()
        {
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"EvalSystem\") VALUES ('SRC', 'A')",
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Remarks\") VALUES ('SRC', 'SRC', 'SRC', 'Kept')",
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Status\") VALUES ('SRC', 1, 'R7', 'Seventh', 'ACT')");
            Gui.Application application = Open("IMDCPY", "3");
            Gui.Form form = application.Forms.Item("IMDCPY");
            foreach (var value in new Dictionary<string, string> { { "ItemCode", "COPY" }, { "EvalSystem", "A" }, { "ManBtchNum", "N" }, { "ManSerNum", "N" } })
                form.DataSources.DBDataSources.Item("OITM").SetValue(value.Key, 0, value.Value);
            form.DataSources.UserDataSources.Item("CCtemCode").Value = "SRC";

            RaiseAdded(application, "IMDCPY");

            Assert.Equal(new[] { "COPY Kept R7 Seventh", "SRC Kept R7 Seventh" }, Rows(
                "SELECT T0.\"U_ItemCode\", T0.\"U_Remarks\", T1.\"U_Code\", T1.\"U_Description\" FROM \"@DORBEFEN_OIDT\" T0 JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                "WHERE T0.\"U_ItemCode\" IN ('SRC', 'COPY') ORDER BY 1"));
        }

        [Fact]
        public void AnUpdatedItemsPreferredVendorJoinsItsPreferredVendorsAsDefault()
        {
            Sql("INSERT INTO \"@DORBEFEN_OPVR\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('P1', 'P1', 'JAM')",
                "INSERT INTO \"@DORBEFEN_PVR1\" (\"Code\", \"LineId\", \"U_VendorCode\", \"U_IsDefault\", \"U_Percentage\") VALUES ('P1', 1, 'V1', 'Y', 100)");
            Gui.Application application = Open("IMDUPD", "2");
            var item = application.Forms.Item("IMDUPD").DataSources.DBDataSources.Item("OITM");
            item.SetValue("ItemCode", 0, "JAM");
            item.SetValue("CardCode", 0, "V2");

            // The user presses Update: the handler's before-update runs ahead of the client's save.
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "press", new List<string> { "IMDUPD", "1" } });

            Assert.Equal(new[] { "V1 N 100", "V2 Y 0" }, Rows("SELECT \"U_VendorCode\", \"U_IsDefault\", CAST(\"U_Percentage\" AS integer) FROM \"@DORBEFEN_PVR1\" WHERE \"Code\" = 'P1' ORDER BY \"LineId\""));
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
            string xml = string.Format(ItemMasterXml, uid, mode);
            application.LoadBatchActions(ref xml);
            return application;
        }

        // What the client raises once it has added the item (the stand-in saves no client objects).
        private static void RaiseAdded(Gui.Application application, string uid)
        {
            var info = new Gui.BusinessObjectInfo();
            foreach (var value in new Dictionary<string, object>
            {
                { "FormUID", uid }, { "FormTypeEx", "150" }, { "EventType", Gui.BoEventTypes.et_FORM_DATA_ADD },
                { "BeforeAction", false }, { "ActionSuccess", true }, { "Type", "4" },
            })
                typeof(Gui.BusinessObjectInfo).GetProperty(value.Key).SetValue(info, value.Value);
            typeof(Gui.Application).GetMethod("RaiseFormDataEvent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, new object[] { info });
        }

        private static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => System.Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            }
            return rows;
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
