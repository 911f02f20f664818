// The client's goods receipt PO screen (form type 143), opened on a receipt: a right click on a line of its item matrix
// offers creating a quality control test for that line, and opening the existing ones only when a
// test of the receipt's item was made for this receipt (transaction type PG), while the context menu
// is up; on a database of its own (001's QC test tables).
using System;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbouiCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Pick
{
    public class GoodsReceiptPoQualityControlMenuTests : IDisposable
    {
        const string Database = "sbo_test_pickgrpoqc";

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
            var user = new ClientUser();
            Assert.Equal("True True", RightClickLine1(user, 901));
            Assert.Equal("True False", RightClickLine1(user, 902));
            // The entries are taken away once the user's next action closes the menu.
            string last = user.Form("143").UniqueID;
            user.Do("forms");
            Assert.False(user.Form("143").Menu.Exists("DORBEFEN_CreateQualityControlTest|" + last + "|1"));
        }

        /// <summary>Opens the receipt on the client's screen, right-clicks line 1 of its item matrix ("rclick F 38 1 1") and
        /// tells, while the context menu is up, whether it offers creating a test and opening the existing ones.</summary>
        static string RightClickLine1(ClientUser user, int docEntry)
        {
            Form form = user.Application.OpenForm(BoFormObjectEnum.fo_GoodsReceiptPO, "", docEntry.ToString());
            user.Do("rclick", form.UniqueID, "38", "1", "1");
            return form.Menu.Exists("DORBEFEN_CreateQualityControlTest|" + form.UniqueID + "|1") + " " + form.Menu.Exists("DORBEFEN_OpenExsitingQualityControlTest|" + form.UniqueID + "|1");
        }
    }
}
