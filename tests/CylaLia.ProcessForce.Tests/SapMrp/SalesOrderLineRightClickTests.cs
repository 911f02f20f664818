// The client's sales order (form type 139), added from the client's menu with two lines (of the order's delivery date): a right click on the line
// of an item that heads a bill of materials offers the add-on's entries (manufacturing orders for the document,
// assign the line to an order, the MRP relation map, an order for the line), and the last makes the line's order.
using System.Linq;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    /// <summary>
    /// Both tests seed a fresh database, then work on sales orders only through the client's
    /// screens with ClientUser, and check the outcome with SQL on the company.
    /// </summary>
    public class SalesOrderLineRightClickTests
    {
        [Fact]
        public void ARightClickOnALineOfAnItemWithABillOffersItsEntriesAndMakesTheLinesOrder()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_sapmrp_sorclick", new[] { "ORDR", "RDR1", "OADP", "OCRD" },
                "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "BillOfMaterials", "Routings", "ItemDetails", "Calendars");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // FG heads bill B-FG with revision code00, and RM has no bill; the entries are
                // checked only on the FG line.
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('C1', 'C')",
                    "INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01')",
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('FG', 'Finished good'), ('RM', 'Raw material')",
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-FG', 'B-FG', 'FG', 'code00', 1)",
                })
                    rs.DoQuery(sql);
                var user = new ClientUser();
                user.Do("menu", "2050");
                string order = user.Form("139").UniqueID;
                // This puts the customer C1 seeded above into the order's header.
                user.Do("set", order, "4", "C1");
                // The lines take the order's delivery date.
                user.Do("set", order, "12", "20300320");
                // Each entry is a row number, an item code and a quantity; columns "1", "11" and
                // "24" of matrix "38" take the item, the quantity and warehouse 01.
                foreach (var line in new[] { new[] { "1", "FG", "3" }, new[] { "2", "RM", "2" } })
                {
                    // A right click on the empty matrix, then on its first line, gives it the cursor for Data > Add Row.
                    user.Do(line[0] == "1" ? new[] { "rclick", order, "38" } : new[] { "rclick", order, "38", "1", "1" });
                    user.Do("menu", "1292");
                    user.Do("cell", order, "38", "1", line[0], line[1]);
                    user.Do("cell", order, "38", "11", line[0], line[2]);
                    user.Do("cell", order, "38", "24", line[0], "01");
                }
                foreach (var cell in new[] { new[] { "U_Revision", "code00" }, new[] { "U_DelTime", "1000" }, new[] { "U_RecDate", "20300310" }, new[] { "U_RecTime", "800" } })
                    user.Do("cell", order, "38", cell[0], "1", cell[1]);
                user.Do("press", order, "1");
                user.Do("menu", "1291");

                user.Do("rclick", order, "38", "1", "1");
                var data = user.Application.Menus.Item("1280").SubMenus;
                // Where(data.Exists) keeps, in order, the ids found under menu 1280; the result
                // equals the full list only when all four exist, and a missing entry shows as a
                // shorter sequence in the failure.
                Assert.Equal(new[] { "morCrtDoc", "asgnMorC1", "shwMRLM", "morCrtId" }, new[] { "morCrtDoc", "asgnMorC1", "shwMRLM", "morCrtId" }.Where(data.Exists));
                user.Do("menu", "morCrtId", order);
                // Pressing button 1 on the opened manufacturing order screen leaves the line's
                // order in @DORBEFEN_OMOR for the check below.
                user.Do("press", user.Form("DORBEFEN_ManufacOrd").UniqueID, "1");

                // Both lines are stored under customer C1 in entry order, with their item and
                // whole quantity.
                Assert.Equal("C1 | FG 3 | RM 2", ClientUser.Rows(company, "SELECT \"CardCode\" FROM \"ORDR\"") + " | " +
                    ClientUser.Rows(company, "SELECT \"ItemCode\", CAST(\"Quantity\" AS integer) FROM \"RDR1\" ORDER BY \"LineNum\""));
                Assert.Equal("FG 3 1 0", ClientUser.Rows(company, "SELECT O.\"U_ItemCode\", CAST(O.\"U_Quantity\" AS integer), L.\"U_DocEntry\", L.\"U_LineNo\" " +
                    "FROM \"@DORBEFEN_OMOR\" O JOIN \"@DORBEFEN_MOR6\" L ON L.\"DocEntry\" = O.\"DocEntry\""));
            }
            finally
            {
                // This is in finally, so the company is closed even when a screen step or an
                // assertion throws.
                company.Disconnect();
            }
        }

        /// <summary>A row deleted from the order's manufacturing orders tab leaves the other row's order linked when
        /// Data > Delete Row is clicked again without a right click.</summary>
        [Fact]
        public void ASecondDeleteRowOnTheOrdersTabWithoutARightClickUnlinksNoOrder()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_sapmrp_sormdel", new[] { "ORDR", "RDR1", "OADP", "OCRD" },
                "ManufacturingOrder", "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OCRD\" (\"CardCode\", \"CardType\") VALUES ('C1', 'C')",
                    "INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"Series\", \"CardCode\", \"DocDate\", \"DocDueDate\") " +
                        "SELECT 1, 1, MIN(\"Series\"), 'C1', '2030-03-01', '2030-03-20' FROM \"NNM1\" WHERE \"ObjectCode\" = '17'",
                    "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Description\", \"U_Status\", \"U_Quantity\", \"U_RequiredDate\") " +
                        "VALUES (5, 105, 'FG1', 'Good', 'RL', 1, '2030-03-20'), (6, 106, 'FG2', 'Good', 'RL', 2, '2030-03-20')",
                    "INSERT INTO \"@DORBEFEN_MOR6\" (\"DocEntry\", \"LineId\", \"U_DocEntry\", \"U_DocNo\", \"U_LineNo\", \"U_ItemCode\", \"U_IsViaMRP\") " +
                        "VALUES (5, 1, 1, '1', 0, 'FG1', 'N'), (6, 1, 1, '1', 1, 'FG2', 'N')",
                })
                    rs.DoQuery(sql);
                var user = new ClientUser();
                user.Do("menu", "2050");
                string order = user.Form("139").UniqueID;
                // Menu 1281, then "1" in item 8 and button 1, bring up the seeded order before its
                // manufacturing orders tab is opened.
                user.Do("menu", "1281");
                user.Do("set", order, "8", "1");
                user.Do("press", order, "1");
                user.Do("press", order, "asgMorTab");
                // Only the first Delete Row follows this right click on row 1 of the tab's matrix;
                // the second 1293 comes with no right click in between.
                user.Do("rclick", order, "asgMorMtx", "morDcNCol", "1");
                user.Do("menu", "1293", order);
                user.Do("menu", "1293", order);

                // Only one row is left in asgMorDt, and order 5's link row in the database still
                // points at sales order 1.
                Assert.Equal(1, user.Application.Forms.Item(order).DataSources.DataTables.Item("asgMorDt").Rows.Count);
                Assert.Equal("5 1", ClientUser.Rows(company, "SELECT \"DocEntry\", \"U_DocEntry\" FROM \"@DORBEFEN_MOR6\" WHERE \"DocEntry\" = 5"));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
