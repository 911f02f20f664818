/*
 * ClientUser drives the template form by its id with menu, set, rclick, cell and press commands,
 * and ClientUser.Rows reads the saved tables back as a single string. The first test types lines
 * into the task, route, checklist and route task grids and saves. It then finds the template, adds
 * a route material and tool, saves again and finds the template a third time. It checks every
 * child table through joins on the template code and line numbers. The second test copies a typed
 * checklist line with the grid's add entry and checks both saved lines.
 */
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The maintenance order template screen (menu DORBEFEN_MainOrdTemp): a checklist line typed under a new task and a
    /// route task typed under a new route template line are added with the template (under their lines' numbers, with
    /// no empty line and the task typed before them kept); after Find a route material and tool typed for the route line
    /// are updated, and a press on the task row shows its checklist again. A checklist line copied by the grid's Add
    /// entry keeps the line's Done.
    /// </summary>
    public class MaintenanceOrderTemplateGridLinesTests
    {
        [Fact]
        public void LinesTypedInTheGridsAreSavedAndShownAgain()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_motgrids", "PlantMaintenance.MaintenanceOrderTemplate", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Priority");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_MainOrdTemp");
            user.Do("menu", "1282", form);
            user.Do("set", form, "CodeTbx", "MOTX");
            // Each pass adds a grid row with a right click and menu 1292 and types its key: task
            // T1 in MOT1 and route template R1 in MOT6.
            foreach (string[] line in new[] { new[] { "DORBEFEN_MOT1", "TaskCode", "T1" }, new[] { "DORBEFEN_MOT6", "TempCode", "R1" } })
            {
                user.Do("rclick", form, line[0]);
                user.Do("menu", "1292");
                user.Do("cell", form, line[0], line[1], "1", line[2]);
            }
            // Pressing task row 1 shows its checklist; CP1 is typed into the entry row, and that
            // row is pressed so the value is taken in before the save.
            user.Do("press", form, "DORBEFEN_MOT1", "1");
            user.Do("cell", form, "CheckMtx", "CheckCode", "1", "CP1");
            user.Do("press", form, "CheckMtx", "1");
            user.Do("press", form, "DORBEFEN_MOT6", "1");
            user.Do("cell", form, "RouteTasks", "TaskCode", "1", "RT1");
            user.Do("press", form, "RouteTasks", "1");
            user.Do("press", form, "1");
            user.Do("menu", "1281", form);
            user.Do("set", form, "CodeTbx", "MOTX");
            user.Do("press", form, "1");
            // RTempMoCmb is set to 1, matching route line R1, under which RM1 and TL1 are found
            // after the save.
            user.Do("set", form, "RTempMoCmb", "1");
            foreach (string grid in new[] { "CurrMat", "CurrTools" })
            {
                // Each grid is pressed as a whole before its row 1 cell is typed, then row 1 is
                // pressed to take the value in.
                user.Do("press", form, grid);
                user.Do("cell", form, grid, "ItemCode", "1", grid == "CurrMat" ? "RM1" : "TL1");
                user.Do("press", form, grid, "1");
            }
            user.Do("press", form, "1");
            user.Do("menu", "1281", form);
            user.Do("set", form, "CodeTbx", "MOTX");
            user.Do("press", form, "1");
            user.Do("press", form, "DORBEFEN_MOT1", "1");

            // Child rows are matched to their parent by template code and line number; the
            // expected string says T1 owns CP1 and route line R1 owns RT1, RM1 and TL1.
            Assert.Equal("T1 CP1 | R1 RT1 RM1 TL1", ClientUser.Rows(company, "SELECT t.\"U_TaskCode\", c.\"U_CheckCode\" FROM \"@DORBEFEN_MOT1\" t " +
                "JOIN \"@DORBEFEN_MOT2\" c ON c.\"Code\" = t.\"Code\" AND c.\"U_TaskLineNum\" = t.\"LineId\" UNION ALL " +
                "SELECT r.\"U_TemplateCode\", k.\"U_TaskCode\" || ' ' || m.\"U_ItemCode\" || ' ' || o.\"U_ItemCode\" FROM \"@DORBEFEN_MOT6\" r " +
                "JOIN \"@DORBEFEN_MOT7\" k ON k.\"Code\" = r.\"Code\" AND k.\"U_TemplateLineNo\" = r.\"LineId\" " +
                "JOIN \"@DORBEFEN_MOT9\" m ON m.\"Code\" = r.\"Code\" AND m.\"U_TemplateLineNo\" = r.\"LineId\" " +
                "JOIN \"@DORBEFEN_MOT10\" o ON o.\"Code\" = r.\"Code\" AND o.\"U_TemplateLineNo\" = r.\"LineId\""));
            // Counts per child table: one row each in MOT2, MOT7, MOT9 and MOT10 and none in MOT8,
            // so no empty entry row was saved.
            Assert.Equal("1 1 0 1 1", ClientUser.Rows(company, "SELECT (SELECT COUNT(*) FROM \"@DORBEFEN_MOT2\"), (SELECT COUNT(*) FROM \"@DORBEFEN_MOT7\"), " +
                "(SELECT COUNT(*) FROM \"@DORBEFEN_MOT8\"), (SELECT COUNT(*) FROM \"@DORBEFEN_MOT9\"), (SELECT COUNT(*) FROM \"@DORBEFEN_MOT10\")"));
            var checklist = (SAPbouiCOM.Matrix)user.Form("DORBEFEN_MainOrdTmp").Items.Item("CheckMtx").Specific;
            // After the third find and the press on task row 1, the checklist shows CP1 in row 1
            // again.
            Assert.Equal("CP1", checklist.Columns.Item("CheckCode").Cells.Item(1).Specific.Value);
            user.Form("DORBEFEN_MainOrdTmp").Close();
        }

        [Fact]
        public void AChecklistLineCopiedByTheAddEntryKeepsItsDone()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_motcheckadd", "PlantMaintenance.MaintenanceOrderTemplate", "PlantMaintenance.MaintenanceOrder",
                "PlantMaintenance.Priority");
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_MainOrdTemp");
            user.Do("menu", "1282", form);
            user.Do("set", form, "CodeTbx", "MOTX");
            user.Do("rclick", form, "DORBEFEN_MOT1");
            user.Do("menu", "1292");
            user.Do("cell", form, "DORBEFEN_MOT1", "TaskCode", "1", "T1");
            user.Do("press", form, "DORBEFEN_MOT1", "1");
            user.Do("cell", form, "CheckMtx", "CheckCode", "1", "CP1");
            user.Do("rclick", form, "CheckMtx", "CheckCode", "1");
            // The add entry on CheckMtx row 1 copies CP1 before the save, so two lines with that
            // code reach MOT2.
            user.Do("menu", "DORBEFEN_MainOrdTmp|CheckMtx|add");
            user.Do("press", form, "1");

            // Both lines, the original and its copy, read N for Done.
            Assert.Equal("CP1 N | CP1 N", ClientUser.Rows(company, "SELECT \"U_CheckCode\", \"U_Done\" FROM \"@DORBEFEN_MOT2\" ORDER BY \"LineId\""));
            user.Form("DORBEFEN_MainOrdTmp").Close();
        }
    }
}
