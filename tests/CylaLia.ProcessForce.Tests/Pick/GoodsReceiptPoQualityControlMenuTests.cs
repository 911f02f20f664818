// The client's goods receipt PO screen (form type 143): a right click on a line of its item matrix
// offers creating a quality control test for that line, and opening the existing ones only when a
// test of the receipt's item was made for this receipt (transaction type PG), while the context menu
// is up; on a database of its own (001's QC test tables).
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbouiCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.Tests.Pick
{
    public class GoodsReceiptPoQualityControlMenuTests : IDisposable
    {
        const string Database = "sbo_test_pickgrpoqc";

        private const string GoodsReceiptPoXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"GRPO143\" FormType=\"143\" title=\"Goods Receipt PO\" mode=\"1\">" +
            "<datasources><dbdatasources><action type=\"add\">" +
            "<datasource tablename=\"OPDN\"/><datasource tablename=\"PDN1\"/>" +
            "</action></dbdatasources></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"81\" type=\"113\" left=\"5\" top=\"5\" width=\"100\" height=\"14\"/>" +
            "<item uid=\"10000330\" type=\"4\" left=\"300\" top=\"5\" width=\"80\" height=\"19\"/>" +
            "<item uid=\"38\" type=\"127\" left=\"5\" top=\"100\" width=\"400\" height=\"100\">" +
            "<specific><columns><action type=\"add\">" +
            "<column uid=\"1\" type=\"16\" title=\"Item No.\" editable=\"1\"><databind databound=\"1\" table=\"PDN1\" alias=\"ItemCode\"/></column>" +
            "<column uid=\"257\" type=\"16\" title=\"Type\" editable=\"0\"/>" +
            "<column uid=\"U_Revision\" type=\"16\" title=\"Revision\" editable=\"1\"/>" +
            "<column uid=\"U_RevisionName\" type=\"16\" title=\"Revision Name\" editable=\"1\"/>" +
            "<column uid=\"U_DocNum\" type=\"16\" title=\"MOR\" editable=\"1\"/>" +
            "<column uid=\"U_DocEntry\" type=\"16\" title=\"MOR Entry\" editable=\"1\"/>" +
            "<column uid=\"U_ItemType\" type=\"16\" title=\"MOR Item Type\" editable=\"1\"/>" +
            "<column uid=\"U_LineNum\" type=\"16\" title=\"MOR Line\" editable=\"1\"/>" +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        readonly SAPbobsCOM.Company company;

        public GoodsReceiptPoQualityControlMenuTests()
        {
            company = FreshDatabase.Make(Database, "QualityControl.QualityControlTest");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('GRPOQC-A', 'Item A'), ('GRPOQC-B', 'Item B')");
            // Receipt 901 takes item A, receipt 902 item B; a QC test of item A was made for receipt 901.
            Sql("INSERT INTO \"OPDN\" (\"DocEntry\", \"DocNum\") VALUES (901, 901), (902, 902)");
            Sql("INSERT INTO \"PDN1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\") VALUES (901, 0, 'GRPOQC-A', 5), (902, 0, 'GRPOQC-B', 3)");
            Sql("INSERT INTO \"@DORBEFEN_OQCT\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_MnfOrder\", \"U_TransType\") VALUES (1, 1, 'GRPOQC-A', 901, 'PG')");
        }

        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void ARightClickOnALineOffersTheTestsOfThatReceipt()
        {
            SboGuiApi api = new SboGuiApi();
            api.Connect("0");
            SAPbouiCOM.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // While the context menu is up (after the add-on's handlers of the right click ran).
            bool[] offered = null;
            application.RightClickEvent += (ref ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction)
                    offered = new[] { Offered(application, "DORBEFEN_CreateQualityControlTest|GRPO143|1"), Offered(application, "DORBEFEN_OpenExsitingQualityControlTest|GRPO143|1") };
            };

            string xml = GoodsReceiptPoXml;
            application.LoadBatchActions(ref xml);
            Form form = application.Forms.Item("GRPO143");

            RightClickLine1(application, form, 901);
            Assert.Equal(new[] { true, true }, offered);
            RightClickLine1(application, form, 902);
            Assert.Equal(new[] { true, false }, offered);
            // The entries are taken away once the user's next action closes the menu.
            typeof(SAPbouiCOM.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "forms", new List<string>() });
            Assert.False(Offered(application, "DORBEFEN_CreateQualityControlTest|GRPO143|1"));
        }

        /// <summary>Shows the receipt given in OK mode and right-clicks line 1 of its item matrix.</summary>
        static void RightClickLine1(SAPbouiCOM.Application application, Form form, int docEntry)
        {
            var conditions = (Conditions)application.CreateObject(BoCreatableObjectType.cot_Conditions);
            Condition condition = conditions.Add();
            condition.Alias = "DocEntry";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = docEntry.ToString();
            form.DataSources.DBDataSources.Item("OPDN").Query(conditions);
            form.DataSources.DBDataSources.Item("PDN1").Query(conditions);
            ((Matrix)form.Items.Item("38").Specific).LoadFromDataSource();
            form.Mode = BoFormMode.fm_OK_MODE;

            // The user's right click on line 1 of the item matrix ("rclick GRPO143 38 1 1").
            typeof(SAPbouiCOM.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new List<string> { "GRPO143", "38", "1", "1" } });
        }

        static bool Offered(SAPbouiCOM.Application application, string uid)
        {
            return application.Forms.Item("GRPO143").Menu.Exists(uid);
        }
    }
}
