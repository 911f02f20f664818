// The add-on's order recommendation grid (form type DORBEFEN_OrdRec, matrix "3" over OrdRecDT): OK in
// update mode turns each ticked row into its document through the DI API; a purchase row becomes a
// purchase order to the row's vendor with the row's item, quantity, warehouse and price, in the
// purchase order series the screen names.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class OrderRecommendationCreateDocumentsTests
    {
        private static string Column(string uid, string type, string size = "") =>
            "<Column Uid=\"" + uid + "\" Type=\"" + type + "\"" + (size == "" ? "" : " MaxLength=\"" + size + "\"") + "/>";

        private static string MatrixColumn(string uid) =>
            "<column uid=\"" + uid + "\" type=\"16\" title=\"" + uid + "\" editable=\"1\"><databind databound=\"1\" DataTable=\"OrdRecDT\" alias=\"" + uid + "\"/></column>";

        private static string Source(string uid) => "<datasource uid=\"" + uid + "\" type=\"9\" size=\"11\"/>";

        private static readonly string[] Columns = { "0", "2", "8", "7", "5", "3", "12", "9", "10000023", "18", "DocNoCol" };

        private static readonly string GridXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"ORDCRT\" FormType=\"DORBEFEN_OrdRec\" title=\"Order Recommendation\">" +
            "<datasources><userdatasources><action type=\"add\">" +
            Source("IsNewMrp") + Source("PurReqSrs") + Source("PurQuoSrs") + Source("PurOrdSrs") + Source("InvReqSrs") + Source("ManOrdSrs") +
            Source("ConsPurDoc") + Source("ConsInvReq") + Source("ConsManOrd") +
            "</action></userdatasources>" +
            "<DataTables><DataTable Uid=\"OrdRecDT\"><Columns>" +
            Column("0", "2") + Column("2", "1", "1") + Column("8", "1", "1") + Column("7", "1", "50") + Column("5", "7") + Column("3", "4") +
            Column("12", "1", "15") + Column("9", "1", "8") + Column("10000023", "8") + Column("18", "5") + Column("DocNoCol", "2") +
            "</Columns></DataTable></DataTables></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"1\" type=\"4\" left=\"5\" top=\"120\" width=\"65\" height=\"19\"><specific caption=\"OK\"/></item>" +
            "<item uid=\"3\" type=\"127\" left=\"5\" top=\"10\" width=\"500\" height=\"100\"><specific><columns><action type=\"add\">" +
            string.Concat(System.Array.ConvertAll(Columns, MatrixColumn)) +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void OkTurnsATickedPurchaseRowIntoAPurchaseOrder()
        {
            Company company = FreshDatabase.Make("sbo_test_sapmrp_create", "OrderRecommendation");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('MRP-ITEM', 'Bought item')");
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"CardName\", \"CardType\") VALUES ('V-MRP', 'Vendor', 'S')");
                rs.DoQuery("SELECT \"Series\" FROM \"NNM1\" WHERE \"ObjectCode\" = '22'");
                string series = rs.Fields.Item("Series").Value.ToString();
                // The line fields the validator writes on a purchase document line, which the client's
                // company has (001 does not add them to POR1).
                foreach (var field in new[] { "Revision", "RevisionName", "DelTime" })
                {
                    var md = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                    md.TableName = "POR1";
                    md.Name = field;
                    md.Description = field;
                    md.Type = BoFieldTypes.db_Alpha;
                    md.EditSize = 100;
                    Assert.Equal(0, md.Add());
                }

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                string xml = GridXml;
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("ORDCRT");
                form.DataSources.UserDataSources.Item("PurOrdSrs").ValueEx = series;
                form.DataSources.UserDataSources.Item("IsNewMrp").ValueEx = "N";
                Gui.DataTable data = form.DataSources.DataTables.Item("OrdRecDT");
                data.Rows.Add(1);
                data.SetValue("0", 0, 1);
                data.SetValue("2", 0, "Y");
                data.SetValue("8", 0, "P");
                data.SetValue("7", 0, "MRP-ITEM");
                data.SetValue("5", 0, 12);
                data.SetValue("3", 0, "20270115");
                data.SetValue("12", 0, "V-MRP");
                data.SetValue("9", 0, "01");
                data.SetValue("10000023", 0, 2.5);
                data.SetValue("18", 0, 1);
                ((Gui.Matrix)form.Items.Item("3").Specific).LoadFromDataSourceEx();
                form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;

                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "press", new List<string> { "ORDCRT", "1" } });

                rs.DoQuery("SELECT T0.\"CardCode\", T0.\"Series\", T1.\"ItemCode\", T1.\"Quantity\", T1.\"WhsCode\", T1.\"Price\" " +
                    "FROM \"OPOR\" T0 INNER JOIN \"POR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\"");
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("V-MRP", rs.Fields.Item("CardCode").Value);
                Assert.Equal(series, rs.Fields.Item("Series").Value.ToString());
                Assert.Equal("MRP-ITEM", rs.Fields.Item("ItemCode").Value);
                Assert.Equal(12.0, (double)rs.Fields.Item("Quantity").Value);
                Assert.Equal("01", rs.Fields.Item("WhsCode").Value);
                Assert.Equal(2.5, (double)rs.Fields.Item("Price").Value);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
