/*
 * Two xUnit tests drive the trade screen through ClientUser, which opens a form and replays user
 * commands by name (menu, set, cell, rclick, choose, press). ClientUser.Rows runs SQL against the
 * DI company that FreshDatabase.Make returns. The same call seeds the tables and reads back
 * results, which the asserts compare as space-joined strings.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The trade screen (menu DORBEFEN_Trade): rate lines entered in added rows keep what was typed and picked in them
    /// when a department is picked or a qualification chosen (the screen reloads the trade from the form then), are
    /// saved with the qualification lines, and a line deleted from the right-click menu is gone after the update.
    /// </summary>
    public class TradeLinesTests
    {
        [Fact]
        public void RatesAndQualificationsEnteredInAddedRowsAreSavedAndOneDeleted()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_trade_lines", "PlantMaintenance.Trade", "PlantMaintenance.Qualification");
            // Departments 1 and 2 and qualification Q1 must exist before the lines are entered,
            // because rate lines pick a department by code and the qualification line chooses Q1.
            ClientUser.Rows(company, "INSERT INTO \"OUDP\" (\"Code\", \"Name\", \"Remarks\") VALUES (1, 'Maint', 'Maintenance'), (2, 'Prod', 'Production');" +
                "INSERT INTO \"@DORBEFEN_OQLF\" (\"Code\", \"Name\", \"U_Description\") VALUES ('Q1', 'Q1', 'Weld cert')");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_Trade");
            user.Do("menu", "1282");
            user.Do("set", form, "CodeTbx", "WELDER");
            // The right click targets the rate matrix, so the menu 1292 calls in the loop act on
            // that matrix.
            user.Do("rclick", form, "DORBEFEN_TRD1");
            // Row 1 gets rate 15 and department 1; row 2 gets rate 25 and department 2.
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("menu", "1292");
                user.Do("cell", form, "DORBEFEN_TRD1", "HourlyRate", row, row + "5");
                user.Do("cell", form, "DORBEFEN_TRD1", "Department", row, row);
            }
            // Row 2's rate is overwritten with 30 only after its department was picked. A saved 30
            // therefore shows that typed values outlive the reload that a pick causes.
            user.Do("cell", form, "DORBEFEN_TRD1", "HourlyRate", "2", "30");
            user.Do("rclick", form, "DORBEFEN_TRD2");
            user.Do("menu", "1292");
            user.Do("choose", form, "DORBEFEN_TRD2", "QualCode", "1", "Q1");
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "CodeTbx", "WELDER");
            user.Do("press", form, "1");
            // Right-clicking row 1 of the rate matrix makes it the row that the screen's own
            // delete entry removes. Only department 2 at rate 30 is then left to be saved, hence
            // "2 30".
            user.Do("rclick", form, "DORBEFEN_TRD1", "HourlyRate", "1");
            user.Do("menu", "DORBEFEN_Trade|DORBEFEN_TRD1|del");
            user.Do("press", form, "1");

            Assert.Equal("2 30", ClientUser.Rows(company, "SELECT \"U_Department\", \"U_HourlyRate\" FROM \"@DORBEFEN_TRD1\""));
            Assert.Equal("Q1 Weld cert", ClientUser.Rows(company, "SELECT \"U_QualificationCode\", \"U_Description\" FROM \"@DORBEFEN_TRD2\""));
            user.Form("DORBEFEN_Trade").Close();
        }

        [Fact]
        public void AnUpdateThatFailsLeavesTheNextFoundTradeItsRates()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_trade_failed_update", "PlantMaintenance.Trade");
            // TA is seeded without rates and TB with a single rate line of 22.
            ClientUser.Rows(company, "INSERT INTO \"@DORBEFEN_OTRD\" (\"Code\", \"Name\") VALUES ('TA', 'TA'), ('TB', 'TB');" +
                "INSERT INTO \"@DORBEFEN_TRD1\" (\"Code\", \"LineId\", \"U_HourlyRate\") VALUES ('TB', 1, 22)");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_Trade");
            user.Do("menu", "1281");
            user.Do("set", form, "CodeTbx", "TA");
            user.Do("press", form, "1");
            user.Do("set", form, "DescTbx", "Changed");
            // Another user removes the trade meanwhile, so the update fails.
            ClientUser.Rows(company, "DELETE FROM \"@DORBEFEN_OTRD\" WHERE \"Code\" = 'TA'");
            user.Do("press", form, "1");
            user.Do("menu", "1281");
            user.Do("set", form, "CodeTbx", "TB");
            user.Do("press", form, "1");

            // TB must show exactly its one seeded rate row after TA's failed update.
            Assert.Equal(1, ((SAPbouiCOM.Matrix)user.Form("DORBEFEN_Trade").Items.Item("DORBEFEN_TRD1").Specific).RowCount);
            user.Form("DORBEFEN_Trade").Close();
        }
    }
}
