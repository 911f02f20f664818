// The client's goods receipt screen (form type 721), opened on a receipt: a right click on a line of its item matrix,
// with the receipt saved (OK mode), keeps the line's item, the receipt and the batches that this
// receipt brought in of the item, for the "create quality control test" entry; on a database of
// its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Pick
{
    public class GoodsReceiptQualityControlMenuTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pickgrqc";

        readonly SAPbobsCOM.Company company;

        public GoodsReceiptQualityControlMenuTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pickgrqc'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pickgrqc", admin))
                            create.ExecuteNonQuery();
            }
            company = new SAPbobsCOM.Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            Sql("DELETE FROM \"ITL1\" WHERE \"LogEntry\" IN (7801, 7802); DELETE FROM \"OITL\" WHERE \"LogEntry\" IN (7801, 7802); " +
                "DELETE FROM \"OBTN\" WHERE \"ItemCode\" = 'GRQC-B'; DELETE FROM \"IGN1\"; DELETE FROM \"OIGN\"; DELETE FROM \"OITM\" WHERE \"ItemCode\" = 'GRQC-B'");
            // A batch-managed item; receipt 801 brought in its batch B-1, receipt 802 its batch B-2.
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('GRQC-B', 'Batch item', 'Y')");
            Sql("INSERT INTO \"OIGN\" (\"DocEntry\", \"DocNum\") VALUES (801, 801)");
            Sql("INSERT INTO \"IGN1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\") VALUES (801, 0, 'GRQC-B', 5)");
            Sql("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\") VALUES (7801, 'GRQC-B', 1, 'B-1'), (7802, 'GRQC-B', 2, 'B-2')");
            Sql("INSERT INTO \"OITL\" (\"LogEntry\", \"ItemCode\", \"DocEntry\", \"DocLine\", \"DocType\") VALUES (7801, 'GRQC-B', 801, 0, 59), (7802, 'GRQC-B', 802, 0, 59)");
            Sql("INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\", \"Quantity\") VALUES (7801, 'GRQC-B', 1, 5), (7802, 'GRQC-B', 2, 3)");
        }

        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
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
        public void ARightClickOnAReceiptLineKeepsItsItemAndTheBatchesTheReceiptBroughtIn()
        {
            // Receipt 801 on the client's screen, and the user's right click on line 1 of its item matrix.
            var user = new ClientUser();
            SAPbouiCOM.Application application = user.Application;
            Form form = application.OpenForm(BoFormObjectEnum.fo_GoodsReceipt, "", "801");
            user.Do("rclick", form.UniqueID, "13", "1", "1");
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");

            var kept = (IDictionary)ui.GetType("CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt.GoodsReceiptForm")
                .GetField("QualityControlData", BindingFlags.Static | BindingFlags.Public).GetValue(null);
            Assert.True(kept.Contains(form.UniqueID));
            object qcData = kept[form.UniqueID];
            Func<string, object> value = name => qcData.GetType().GetProperty(name).GetValue(qcData);
            Assert.Equal("GRQC-B", value("ItemCode"));
            Assert.Equal(801, value("DocEntry"));
            Assert.Equal(new List<string> { "B-1" }, (List<string>)value("Batches"));
            // The entries the right click hung on the client's menu go again, as a later right click adds its own.
            foreach (string entry in new[] { "DORBEFEN_OpenExsitingQualityControlTest", "DORBEFEN_CreateQualityControlTest" })
                if (application.Menus.Exists(entry)) application.Menus.RemoveEx(entry);
        }
    }
}
