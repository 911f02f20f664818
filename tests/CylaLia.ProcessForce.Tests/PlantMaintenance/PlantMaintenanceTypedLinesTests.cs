/*
 * A maintenance order and a PM schedule are built through ClientUser verbs: two task lines, two
 * material lines and two schedule lines, each row added by right click and menu 1292 before its
 * cells are typed. Both documents are saved, and each form is then taken through menu 1281 with
 * its key field and item 1 to show its document again. The stored rows are checked in the
 * database, and the second line's cells in the reopened matrices, so the typed values must survive
 * each cell's reload and the save.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The maintenance order (menu DORBEFEN_MainOrd) and PM schedule (menu DORBEFEN_OPMS) screens: cells typed into
    /// two lines stay past the reload each typed cell brings (a task's duration, a material's quantity, a schedule
    /// line's start date), are saved and shown again on Find.
    /// </summary>
    public class PlantMaintenanceTypedLinesTests
    {
        [Fact]
        public void CellsTypedIntoTwoLinesAreSavedAndShownAgain()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_typedlines", "PlantMaintenance", "CommonMasterData");
            var user = new ClientUser();
            // Open returns the form's unique ID, which the later Do calls take as their form
            // argument.
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("set", order, "JobScpTbx", "Pump seal");
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("rclick", order, "DORBEFEN_MTR1");
                user.Do("menu", "1292");
                user.Do("cell", order, "DORBEFEN_MTR1", "TaskCode", row, "T" + row);
                // Durations are typed as hours. The assertion expects them stored as seconds:
                // "1:00:00" gives 3600 and "2:00:00" gives 7200.
                user.Do("cell", order, "DORBEFEN_MTR1", "EstDur", row, row + ":00:00");
                user.Do("rclick", order, "DORBEFEN_MTR3");
                user.Do("menu", "1292");
                user.Do("cell", order, "DORBEFEN_MTR3", "ItemCode", row, "RM" + row);
                user.Do("cell", order, "DORBEFEN_MTR3", "Quantity", row, row);
            }
            user.Do("press", order, "1");
            string schedule = user.Open("DORBEFEN_OPMS");
            user.Do("menu", "1282");
            user.Do("set", schedule, "CodeTbx", "PM1");
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("rclick", schedule, "DORBEFEN_PMS1");
                user.Do("menu", "1292");
                user.Do("cell", schedule, "DORBEFEN_PMS1", "LineCode", row, "L" + row);
                user.Do("cell", schedule, "DORBEFEN_PMS1", "StartDate", row, "2027010" + row);
            }
            user.Do("press", schedule, "1");
            // Each form's key field is set again after menu 1281, so pressing item 1 brings back
            // the document just saved.
            user.Do("menu", "1281", order);
            user.Do("set", order, "JobScpTbx", "Pump seal");
            user.Do("press", order, "1");
            user.Do("menu", "1281", schedule);
            user.Do("set", schedule, "CodeTbx", "PM1");
            user.Do("press", schedule, "1");

            // The join pairs task line n with material line n by DocEntry and LineId. The ::int
            // cast makes the quantity read as 1 and 2. Rows puts spaces between fields and " | "
            // between rows, as the expected string shows.
            Assert.Equal("T1 3600 RM1 1 | T2 7200 RM2 2", ClientUser.Rows(company, "SELECT t.\"U_TaskCode\", t.\"U_EstimatedDuration\", m.\"U_ItemCode\", m.\"U_Quantity\"::int " +
                "FROM \"@DORBEFEN_MTR1\" t JOIN \"@DORBEFEN_MTR3\" m ON m.\"DocEntry\" = t.\"DocEntry\" AND m.\"LineId\" = t.\"LineId\" ORDER BY t.\"LineId\""));
            // The schedule form is looked up by the type DORBEFEN_PMSchedule, though it was opened
            // with DORBEFEN_OPMS.
            var materials = (SAPbouiCOM.Matrix)user.Form("DORBEFEN_MainOrd").Items.Item("DORBEFEN_MTR3").Specific;
            var lines = (SAPbouiCOM.Matrix)user.Form("DORBEFEN_PMSchedule").Items.Item("DORBEFEN_PMS1").Specific;
            // Cell 2 of each column is the second line, the last one typed, so the check shows
            // that line was not lost on reload or Find.
            Assert.Equal("RM2 L2 20270102", materials.Columns.Item("ItemCode").Cells.Item(2).Specific.Value + " " +
                lines.Columns.Item("LineCode").Cells.Item(2).Specific.Value + " " + lines.Columns.Item("StartDate").Cells.Item(2).Specific.Value);
            user.Form("DORBEFEN_MainOrd").Close();
            user.Form("DORBEFEN_PMSchedule").Close();
        }
    }
}
