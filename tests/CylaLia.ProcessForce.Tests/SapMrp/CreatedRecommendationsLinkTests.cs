// The list of documents an MRP run created (form type DORBEFEN_CrOrders): the golden arrow on a
// line opens the client's screen of that line's document, chosen by the line's type code (R: a
// purchase request), on the test's database.
using CylaLia.ProcessForce.Tests.API;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class CreatedRecommendationsLinkTests
    {
        private const string CreatedOrdersXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"CRO1\" FormType=\"DORBEFEN_CrOrders\" title=\"Created Orders\">" +
            "<datasources><DataTables><DataTable Uid=\"Data\"><Columns>" +
            "<Column Uid=\"DocId\" Type=\"1\" MaxLength=\"20\"/><Column Uid=\"DocType\" Type=\"1\" MaxLength=\"1\"/>" +
            "</Columns></DataTable></DataTables></datasources>" +
            "<items><action type=\"add\">" +
            "<item uid=\"Mtx\" type=\"127\" left=\"5\" top=\"10\" width=\"400\" height=\"100\">" +
            "<specific><columns><action type=\"add\">" +
            "<column uid=\"DocId\" type=\"116\" title=\"Document\" editable=\"0\"><databind databound=\"1\" DataTable=\"Data\" alias=\"DocId\"/></column>" +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void TheArrowOnAPurchaseRequestLineOpensThatPurchaseRequest()
        {
            var rs = (SAPbobsCOM.Recordset)FreshDatabase.Make("sbo_test_sapmrp_link").GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OPRQ\" (\"DocEntry\", \"DocNum\") VALUES (42, 42)");
            var user = new ClientUser();
            Application application = user.Application;

            string xml = CreatedOrdersXml;
            application.LoadBatchActions(ref xml);
            Form form = application.Forms.Item("CRO1");
            DataTable data = form.DataSources.DataTables.Item("Data");
            data.Rows.Add(2);
            data.SetValue("DocId", 0, "17");
            data.SetValue("DocType", 0, "P");
            data.SetValue("DocId", 1, "42");
            data.SetValue("DocType", 1, "R");

            // The user's click on the golden arrow of line 2 ("link CRO1 Mtx DocId 2").
            user.Do("link", "CRO1", "Mtx", "DocId", "2");

            Form opened = application.Forms.ActiveForm;
            Assert.Equal("1470000200", opened.TypeEx);
            Assert.Equal("42", opened.DataSources.DBDataSources.Item("OPRQ").GetValue("DocEntry", 0).Trim());
        }
    }
}
