// The client's goods issue (form type 720), added from the client's menu with two lines under a distribution rule of
// the cost accounting dimension: the issue's journal entry is split by part 003 onto the rule's cost centres.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.CostAccounting
{
    public class GoodsIssueScreenCostAccountingTests
    {
        [Fact]
        public void AGoodsIssueAddedOnItsScreenIsPostedOntoTheCentres()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_ca_goodsissue", new[] { "OJDT", "JDT1", "OPRC", "IGE1" }, "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OACT\" (\"AcctCode\") VALUES ('1400'), ('5000'), ('5100'), ('5200'), ('4900')",
                    "UPDATE \"OITB\" SET \"BalInvntAc\" = '1400', \"ExpensesAc\" = '5000'",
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
                user.Do("menu", "3079");
                string issue = user.Form("720").UniqueID;
                foreach (var line in new[] { new[] { "1", "RM1", "4" }, new[] { "2", "RM2", "10" } })
                {
                    user.Do(line[0] == "1" ? new[] { "rclick", issue, "13" } : new[] { "rclick", issue, "13", "1", "1" });
                    user.Do("menu", "1292");
                    user.Do("cell", issue, "13", "1", line[0], line[1]);
                    user.Do("cell", issue, "13", "9", line[0], line[2]);
                    user.Do("cell", issue, "13", "15", line[0], "01");
                    user.Do("cell", issue, "13", "OcrCode", line[0], "CA1");
                }
                user.Do("press", issue, "1");

                // The issue's entry: 20 on each line's expense; part 003's entry: 60 % to P1's account, 40 % to P2's, against the contra account.
                Assert.Equal("5000 20 1400 -20 5000 20 1400 -20", ClientUser.Rows(company, "SELECT \"Account\", CAST(\"Debit\" - \"Credit\" AS integer) FROM \"JDT1\" " +
                    "WHERE \"TransId\" = (SELECT \"TransId\" FROM \"OIGE\") ORDER BY \"Line_ID\"").Replace(" | ", " "));
                Assert.Equal("60 1 Y 4900 -40 5100 24 5200 16", ClientUser.Rows(company, "SELECT H.\"U_TransType\", H.\"U_BaseRef\", H.\"U_IsCA\" FROM \"OJDT\" H WHERE H.\"U_IsCA\" = 'Y'") + " " +
                    ClientUser.Rows(company, "SELECT \"Account\", CAST(SUM(\"Debit\" - \"Credit\") AS integer) FROM \"JDT1\" L JOIN \"OJDT\" H ON H.\"TransId\" = L.\"TransId\" " +
                    "WHERE H.\"U_IsCA\" = 'Y' GROUP BY \"Account\" ORDER BY \"Account\"").Replace(" | ", " "));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
