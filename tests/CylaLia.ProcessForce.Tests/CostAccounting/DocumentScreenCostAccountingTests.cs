// The client's goods issue (form type 720), goods receipt PO (143) and A/P invoice (141), added from the client's menu
// with two lines under a distribution rule of the cost accounting dimension: the document's journal entry is split by
// part 003 onto the rule's cost centres.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.CostAccounting
{
    public class DocumentScreenCostAccountingTests
    {
        [Fact]
        public void AGoodsIssueAddedOnItsScreenIsPostedOntoTheCentres()
        {
            Company company = Add("sbo_test_ca_goodsissue", "3079", "720", "13", "9", "15", null);
            try
            {
                // The issue's entry: 20 on each line's expense; part 003's entry: 60 % to P1's account, 40 % to P2's, against the contra account.
                Assert.Equal("5000 20 1400 -20 5000 20 1400 -20", Entry(company, "OIGE"));
                Assert.Equal("60 1 Y 4900 -40 5100 24 5200 16", Centres(company));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AnAPInvoiceAddedOnItsScreenIsPostedOntoTheCentres()
        {
            Company company = Add("sbo_test_ca_apinvoice", "2308", "141", "38", "11", "24", "14");
            try
            {
                // The invoice's entry: each line's 20 on the inventory account, the 40 on the vendor's payable account.
                Assert.Equal("1400 20 1400 20 2000 -40", Entry(company, "OPCH"));
                Assert.Equal("18 1 Y 4900 -40 5100 24 5200 16", Centres(company));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AGoodsReceiptPOAddedOnItsScreenIsPostedOntoTheCentres()
        {
            Company company = Add("sbo_test_ca_grpo", "2306", "143", "38", "11", "24", "14");
            try
            {
                // The receipt's entry: each line's 20 on the inventory account against the allocation account.
                Assert.Equal("1400 20 1410 -20 1400 20 1410 -20", Entry(company, "OPDN"));
                Assert.Equal("20 1 Y 4900 -40 5100 24 5200 16", Centres(company));
            }
            finally
            {
                company.Disconnect();
            }
        }

        /// <summary>A fresh database with items RM1 (cost 5) and RM2 (cost 2), their group's accounts, vendor V001 and rule CA1
        /// of the cost accounting dimension (P1 60 %, P2 40 %); the user adds the menu entry's document of RM1 x4 and RM2 x10
        /// (a purchase: from V001 at prices 5 and 2) under CA1.</summary>
        static Company Add(string database, string menu, string formType, string matrix, string quantity, string warehouse, string price)
        {
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "OJDT", "JDT1", "OPRC", "IGE1" }, "Configuration");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string sql in new[]
            {
                "INSERT INTO \"OACT\" (\"AcctCode\") VALUES ('1400'), ('1410'), ('2000'), ('5000'), ('5100'), ('5200'), ('4900')",
                "UPDATE \"OITB\" SET \"BalInvntAc\" = '1400', \"ExpensesAc\" = '5000', \"TransferAc\" = '1410'",
                "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\", \"DebPayAcct\") VALUES ('V001', 'S', '2000')",
                "INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01')",
                "INSERT INTO \"OITM\" (\"ItemCode\", \"OnHand\") VALUES ('RM1', 100), ('RM2', 100)",
                "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\", \"AvgPrice\") VALUES ('RM1', '01', 100, 5), ('RM2', '01', 100, 2)",
                "INSERT INTO \"@DORBEFEN_CONFIG\" (\"Code\", \"Name\") SELECT '1', '1' WHERE NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_CONFIG\")",
                "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_CADimId\" = 1",
                "INSERT INTO \"OPRC\" (\"PrcCode\", \"U_CT_Acct5\", \"U_CT_ContrAcct\") VALUES ('P1', '5100', '4900'), ('P2', '5200', '4900')",
                "INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrTotal\") VALUES ('CA1', 100)",
                "INSERT INTO \"OCR1\" (\"OcrCode\", \"PrcCode\", \"PrcAmount\") VALUES ('CA1', 'P1', 60), ('CA1', 'P2', 40)",
            })
                rs.DoQuery(sql);
            var user = new ClientUser();
            user.Do("menu", menu);
            string form = user.Form(formType).UniqueID;
            if (price != null)
                user.Do("set", form, "4", "V001");
            foreach (var line in new[] { new[] { "1", "RM1", "4", "5" }, new[] { "2", "RM2", "10", "2" } })
            {
                user.Do(line[0] == "1" ? new[] { "rclick", form, matrix } : new[] { "rclick", form, matrix, "1", "1" });
                user.Do("menu", "1292");
                user.Do("cell", form, matrix, "1", line[0], line[1]);
                user.Do("cell", form, matrix, quantity, line[0], line[2]);
                user.Do("cell", form, matrix, warehouse, line[0], "01");
                if (price != null)
                    user.Do("cell", form, matrix, price, line[0], line[3]);
                user.Do("cell", form, matrix, "OcrCode", line[0], "CA1");
            }
            user.Do("press", form, "1");
            return company;
        }

        /// <summary>The accounts and amounts of the journal entry the document posted.</summary>
        static string Entry(Company company, string documentTable)
        {
            return ClientUser.Rows(company, "SELECT \"Account\", CAST(\"Debit\" - \"Credit\" AS integer) FROM \"JDT1\" " +
                "WHERE \"TransId\" = (SELECT \"TransId\" FROM \"" + documentTable + "\") ORDER BY \"Line_ID\"").Replace(" | ", " ");
        }

        /// <summary>Part 003's entry: its source's type and document, and what it posted on each account.</summary>
        static string Centres(Company company)
        {
            return ClientUser.Rows(company, "SELECT H.\"U_TransType\", H.\"U_BaseRef\", H.\"U_IsCA\" FROM \"OJDT\" H WHERE H.\"U_IsCA\" = 'Y'") + " " +
                ClientUser.Rows(company, "SELECT \"Account\", CAST(SUM(\"Debit\" - \"Credit\") AS integer) FROM \"JDT1\" L JOIN \"OJDT\" H ON H.\"TransId\" = L.\"TransId\" " +
                "WHERE H.\"U_IsCA\" = 'Y' GROUP BY \"Account\" ORDER BY \"Account\"").Replace(" | ", " ");
        }
    }
}
