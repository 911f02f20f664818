/*
 * End-to-end tests of the route lines on the maintenance order screen, each on its own database
 * from FreshDatabase.Make. ClientUser opens the screen and replays named actions (set, press,
 * cell, choose, rclick, menu) on form UIDs, items, columns and 1-based rows. After a choose, the
 * active form is the selector, whose grid row 0 and selectBtn are pressed. ClientUser.Rows runs
 * SQL both to seed tables and to read results; the assertions expect each row as space-separated
 * fields, with rows joined by ' | '.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The maintenance order screen (menu DORBEFEN_MainOrd): a route line given a template takes the template's
    /// task, material and tool, which the add saves under the route line, an update keeps, and the route line's
    /// row press shows again after Find. The route task grid is emptied after an Add, a Find and New, and a press on
    /// another route line of a new order shows its tasks without an error. The template's lines edited on a new order
    /// (a material or tool quantity, a route checklist line's findings) are saved under their route line and route task,
    /// not done, and the route task shows its checklist after Find. On a found order, a route material's quantity and
    /// a route tool's hours edited under a route line naming no order are saved by the update, as are a route task
    /// typed into its task grid's entry row, a route checklist line typed under it and a right-click copy of a route
    /// task with its code typed. A maintenance order picked in a route line's order column, or typed there, is kept
    /// at the route line's row press and saved, and the route line shows that order's tasks after Find.
    /// </summary>
    public class MaintenanceOrderRouteTemplateTests
    {
        [Fact]
        public void ARouteLineKeepsItsTemplatesTaskMaterialAndTool()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_moroute", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintenanceOrderTemplate",
                "PlantMaintenance.Priority");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMOT\" (\"Code\", \"Name\", \"DocEntry\", \"U_JobScope\") VALUES ('MOT1', 'MOT1', 1, 'Monthly check')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MOT1\" (\"Code\", \"LineId\", \"U_Sequence\", \"U_TaskCode\") VALUES ('MOT1', 1, 10, 'T1')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MOT3\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Quantity\") VALUES ('MOT1', 1, 'RM1', 3)");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MOT4\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Quantity\") VALUES ('MOT1', 1, 'TL1', 1)");
            var user = new ClientUser();
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("set", order, "JobScpTbx", "Route job");
            user.Do("rclick", order, "DORBEFEN_MTR8");
            // The test later chooses into route row 1, after this right click and menu 1292.
            user.Do("menu", "1292");
            user.Do("choose", order, "DORBEFEN_MTR8", "TemplCode", "1", "MOT1");
            // The selector opened by the choose is the active form; its grid row 0 and then
            // selectBtn take MOT1.
            string selector = user.Application.Forms.ActiveForm.UniqueID;
            user.Do("press", selector, "grid", "0");
            user.Do("press", selector, "selectBtn");
            user.Do("press", order, "DORBEFEN_MTR8", "1");
            user.Do("press", order, "1");
            // Menu 1281, document number 1 and button 1 bring the order back. The job scope is
            // then changed, and a second button 1 saves an update.
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "1");
            user.Do("press", order, "1");
            user.Do("set", order, "JobScpTbx", "Route job 2");
            user.Do("press", order, "1");
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "1");
            user.Do("press", order, "1");
            user.Do("press", order, "DORBEFEN_MTR8", "1");

            Assert.Equal("1 T1 RM1 TL1", ClientUser.Rows(company, "SELECT r.\"LineId\", t.\"U_TaskCode\", m.\"U_ItemCode\", o.\"U_ItemCode\" FROM \"@DORBEFEN_MTR8\" r " +
                "JOIN \"@DORBEFEN_MTR9\" t ON t.\"DocEntry\" = r.\"DocEntry\" AND t.\"U_MainOrderLineNo\" = r.\"LineId\" " +
                "JOIN \"@DORBEFEN_MTR11\" m ON m.\"DocEntry\" = r.\"DocEntry\" AND m.\"U_MainOrderLineNo\" = r.\"LineId\" " +
                "JOIN \"@DORBEFEN_MTR12\" o ON o.\"DocEntry\" = r.\"DocEntry\" AND o.\"U_MainOrderLineNo\" = r.\"LineId\""));
            var tasks = (SAPbouiCOM.Matrix)user.Form("DORBEFEN_MainOrd").Items.Item("RouteTasks").Specific;
            Assert.Equal("T1", tasks.Columns.Item("TaskCode").Cells.Item(1).Specific.Value);
            user.Form("DORBEFEN_MainOrd").Close();
        }

        [Fact]
        public void TheRouteTaskGridShowsNoTaskOfTheOrderShownBefore()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_moroutenext", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintenanceOrderTemplate",
                "PlantMaintenance.Priority");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMOT\" (\"Code\", \"Name\", \"DocEntry\", \"U_JobScope\") VALUES ('MOT1', 'MOT1', 1, 'Monthly check')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MOT1\" (\"Code\", \"LineId\", \"U_Sequence\", \"U_TaskCode\") VALUES ('MOT1', 1, 10, 'T1')");
            var user = new ClientUser();
            var errors = new List<string>();
            // Only error-type messages are kept; joining them into the assertion shows any of them
            // in the failure.
            user.Application.StatusBarEvent += (text, type) => { if (type == SAPbouiCOM.BoStatusBarMessageType.smt_Error) errors.Add(text); };
            string order = user.Open("DORBEFEN_MainOrd");
            var tasks = (SAPbouiCOM.Matrix)user.Form("DORBEFEN_MainOrd").Items.Item("RouteTasks").Specific;
            var rowsShown = new List<int>();
            user.Do("set", order, "JobScpTbx", "Route job");
            user.Do("rclick", order, "DORBEFEN_MTR8");
            user.Do("menu", "1292");
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("choose", order, "DORBEFEN_MTR8", "TemplCode", row, "MOT1");
                string selector = user.Application.Forms.ActiveForm.UniqueID;
                user.Do("press", selector, "grid", "0");
                user.Do("press", selector, "selectBtn");
                user.Do("press", order, "DORBEFEN_MTR8", row);
            }
            user.Do("press", order, "1");
            rowsShown.Add(tasks.RowCount);
            foreach (string next in new[] { "1281", "1282" })
            {
                user.Do("menu", "1281");
                user.Do("set", order, "DocNumTbx", "1");
                user.Do("press", order, "1");
                user.Do("press", order, "DORBEFEN_MTR8", "1");
                rowsShown.Add(tasks.RowCount);
                user.Do("menu", next);
                if (next == "1281")
                {
                    user.Do("set", order, "DocNumTbx", "1");
                    user.Do("press", order, "1");
                }
                rowsShown.Add(tasks.RowCount);
            }

            Assert.Equal("", string.Join(" | ", errors));
            // Trace: 0 after the add, 2 after the first route line press, 0 after the second
            // search, 2 after the next press, 0 after menu 1282.
            Assert.Equal("0 2 0 2 0", string.Join(" ", rowsShown));
            user.Form("DORBEFEN_MainOrd").Close();
        }

        [Fact]
        public void TheTemplatesLinesEditedOnANewOrderAreSavedUnderTheirRouteLineAndTask()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_moroutepress", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintenanceOrderTemplate",
                "PlantMaintenance.Priority");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMOT"" (""Code"", ""Name"", ""DocEntry"", ""U_JobScope"") VALUES ('MOT1', 'MOT1', 1, 'Monthly check');
                INSERT INTO ""@DORBEFEN_MOT1"" (""Code"", ""LineId"", ""U_Sequence"", ""U_TaskCode"") VALUES ('MOT1', 1, 10, 'T1');
                INSERT INTO ""@DORBEFEN_MOT2"" (""Code"", ""LineId"", ""U_TaskLineNum"", ""U_CheckCode"", ""U_Type"") VALUES ('MOT1', 1, 1, 'C1', 'CI'), ('MOT1', 2, 1, 'C2', 'CI');
                INSERT INTO ""@DORBEFEN_MOT3"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Quantity"") VALUES ('MOT1', 1, 'RM1', 3);
                INSERT INTO ""@DORBEFEN_MOT4"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Quantity"") VALUES ('MOT1', 1, 'TL1', 1)");
            var user = new ClientUser();
            var errors = new List<string>();
            user.Application.StatusBarEvent += (text, type) => { if (type == SAPbouiCOM.BoStatusBarMessageType.smt_Error) errors.Add(text); };
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("set", order, "JobScpTbx", "Route job");
            user.Do("rclick", order, "DORBEFEN_MTR8");
            user.Do("menu", "1292");
            user.Do("choose", order, "DORBEFEN_MTR8", "TemplCode", "1", "MOT1");
            string selector = user.Application.Forms.ActiveForm.UniqueID;
            user.Do("press", selector, "grid", "0");
            user.Do("press", selector, "selectBtn");
            user.Do("press", order, "DORBEFEN_MTR8", "1");
            user.Do("set", order, "RTempMoCmb", "1");
            // For each grid the test presses the grid, writes 4 into Quantity on row 1, then
            // presses row 1. The template's 3 and 1 must both become 4.
            foreach (string grid in new[] { "CurrMat", "CurrTools" })
            {
                user.Do("press", order, grid);
                user.Do("cell", order, grid, "Quantity", "1", "4");
                user.Do("press", order, grid, "1");
            }
            // Task row 1 is pressed before and after the findings are typed into route checklist
            // row 1.
            user.Do("press", order, "RouteTasks", "1");
            user.Do("cell", order, "RouteCheck", "Findings", "1", "seen");
            user.Do("press", order, "RouteTasks", "1");
            user.Do("press", order, "1");
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "1");
            user.Do("press", order, "1");
            user.Do("press", order, "DORBEFEN_MTR8", "1");
            user.Do("press", order, "RouteTasks", "1");

            Assert.Equal("", string.Join(" | ", errors));
            Assert.Equal("RM1 4 | TL1 4", ClientUser.Rows(company, @"SELECT ""U_ItemCode"", ""U_Quantity"" FROM ""@DORBEFEN_MTR11"" UNION ALL SELECT ""U_ItemCode"", ""U_Quantity"" FROM ""@DORBEFEN_MTR12"""));
            // Each checklist line is joined to its route task through U_RouteTaskLineNum. C1
            // carries 'seen'; C2's findings are empty, hence the trailing space. U_Done reads N on
            // both rows.
            Assert.Equal("T1 N C1 seen | T1 N C2 ", ClientUser.Rows(company, @"SELECT t.""U_TaskCode"", t.""U_Done"", c.""U_CheckCode"", c.""U_Findings"" FROM ""@DORBEFEN_MTR10"" c " +
                @"LEFT JOIN ""@DORBEFEN_MTR9"" t ON t.""DocEntry"" = c.""DocEntry"" AND t.""LineId"" = c.""U_RouteTaskLineNum"" ORDER BY c.""LineId"""));
            var checklist = (SAPbouiCOM.Matrix)user.Form("DORBEFEN_MainOrd").Items.Item("RouteCheck").Specific;
            Assert.Equal("C1", checklist.Columns.Item("CheckCode").Cells.Item(1).Specific.Value);
            user.Form("DORBEFEN_MainOrd").Close();
        }

        [Fact]
        public void ARouteLinesMaterialAndToolEditedOnAFoundOrderAreSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_moroutefound", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.MaintenanceOrderTemplate",
                "PlantMaintenance.Priority");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMOT"" (""Code"", ""Name"", ""DocEntry"") VALUES ('MOT1', 'MOT1', 1);
                INSERT INTO ""@DORBEFEN_MOT3"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Quantity"") VALUES ('MOT1', 1, 'RM1', 5);
                INSERT INTO ""@DORBEFEN_MOT4"" (""Code"", ""LineId"", ""U_ItemCode"", ""U_Quantity"", ""U_Hours"") VALUES ('MOT1', 1, 'TL1', 1, 2)");
            var user = new ClientUser();
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("set", order, "JobScpTbx", "Route job");
            user.Do("rclick", order, "DORBEFEN_MTR8");
            user.Do("menu", "1292");
            user.Do("choose", order, "DORBEFEN_MTR8", "TemplCode", "1", "MOT1");
            string selector = user.Application.Forms.ActiveForm.UniqueID;
            user.Do("press", selector, "grid", "0");
            user.Do("press", selector, "selectBtn");
            user.Do("press", order, "1");
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "1");
            user.Do("press", order, "1");
            user.Do("press", order, "DORBEFEN_MTR8", "1");
            user.Do("set", order, "RTempMoCmb", "1");
            // Each entry names the grid, the column and the new value, and each goes through the
            // same press, cell, press sequence.
            foreach (string[] edit in new[] { new[] { "CurrMat", "Quantity", "7" }, new[] { "CurrTools", "Hours", "3" } })
            {
                user.Do("press", order, edit[0]);
                user.Do("cell", order, edit[0], edit[1], "1", edit[2]);
                user.Do("press", order, edit[0], "1");
            }
            user.Do("press", order, "1");

            // The tool side reads U_Hours, so 'TL1 3' is the edited hours.
            Assert.Equal("RM1 7 | TL1 3", ClientUser.Rows(company, @"SELECT ""U_ItemCode"", ""U_Quantity"" FROM ""@DORBEFEN_MTR11"" UNION ALL SELECT ""U_ItemCode"", ""U_Hours"" FROM ""@DORBEFEN_MTR12"""));
            user.Form("DORBEFEN_MainOrd").Close();
        }

        [Fact]
        public void ARouteLinesOrderPickedOrTypedIsKeptAndShowsItsTasks()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_moroutemo", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.Priority");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMTR"" (""DocEntry"", ""DocNum"") VALUES (1, 1);
                INSERT INTO ""@DORBEFEN_MTR1"" (""DocEntry"", ""LineId"", ""U_TaskCode"") VALUES (1, 1, 'T1')");
            var user = new ClientUser();
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("set", order, "JobScpTbx", "Route job");
            user.Do("rclick", order, "DORBEFEN_MTR8");
            user.Do("menu", "1292");
            // Menu 1292 is sent twice after the right click, and rows 1 and 2 are used below.
            user.Do("menu", "1292");
            user.Do("choose", order, "DORBEFEN_MTR8", "MODoc", "1", "1");
            string selector = user.Application.Forms.ActiveForm.UniqueID;
            user.Do("press", selector, "grid", "0");
            user.Do("press", selector, "selectBtn");
            // Row 2's order is typed rather than picked; pressing row 2 must keep it.
            user.Do("cell", order, "DORBEFEN_MTR8", "MODoc", "2", "1");
            user.Do("press", order, "DORBEFEN_MTR8", "2");
            user.Do("press", order, "1");
            user.Do("menu", "1281");
            // Seeded order 1 has no job scope, so the search by 'Route job' is aimed at the order
            // added here.
            user.Do("set", order, "JobScpTbx", "Route job");
            user.Do("press", order, "1");
            user.Do("press", order, "DORBEFEN_MTR8", "1");

            // '1 1 | 2 1' means both the picked order and the typed order were saved in U_MO.
            Assert.Equal("1 1 | 2 1", ClientUser.Rows(company, @"SELECT ""LineId"", ""U_MO"" FROM ""@DORBEFEN_MTR8"" ORDER BY ""LineId"""));
            var tasks = (SAPbouiCOM.Matrix)user.Form("DORBEFEN_MainOrd").Items.Item("RouteTasks").Specific;
            Assert.Equal("T1", tasks.Columns.Item("TaskCode").Cells.Item(1).Specific.Value);
            user.Form("DORBEFEN_MainOrd").Close();
        }

        /// <summary>
        /// Finds seeded order 1, whose route line names no order. It types task T3 with checklist
        /// line RC3 under it, then right-clicks the task and uses the grid's add entry. It types T4
        /// and updates; no status bar error may occur.
        /// </summary>
        [Fact]
        public void ARouteTaskTypedOnAFoundOrderIsSavedWithItsChecklistLine()
        {
            Company company = FreshDatabase.Make("sbo_test_pm_moroutetask", "PlantMaintenance.MaintenanceOrder", "PlantMaintenance.Priority");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMTR"" (""DocEntry"", ""DocNum"", ""U_MOStatus"") VALUES (1, 1, 'RL');
                INSERT INTO ""@DORBEFEN_MTR8"" (""DocEntry"", ""LineId"", ""U_Code"") VALUES (1, 1, 'MOT1')");
            var user = new ClientUser();
            var errors = new List<string>();
            user.Application.StatusBarEvent += (text, type) => { if (type == SAPbouiCOM.BoStatusBarMessageType.smt_Error) errors.Add(text); };
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "1");
            user.Do("press", order, "1");
            user.Do("press", order, "DORBEFEN_MTR8", "1");
            user.Do("cell", order, "RouteTasks", "TaskCode", "1", "T3");
            // Task row 1 is pressed after T3 is typed and before RC3 is typed, so the checklist
            // line is entered under T3.
            user.Do("press", order, "RouteTasks", "1");
            user.Do("cell", order, "RouteCheck", "CheckCode", "1", "RC3");
            user.Do("rclick", order, "RouteTasks", "TaskCode", "1");
            // The menu UID joins the form type, the matrix and 'add' with '|'. After it, task row
            // 1 is edited to T4.
            user.Do("menu", "DORBEFEN_MainOrd|RouteTasks|add");
            user.Do("cell", order, "RouteTasks", "TaskCode", "1", "T4");
            user.Do("press", order, "RouteTasks", "1");
            user.Do("press", order, "1");

            Assert.Equal("", string.Join(" | ", errors));
            // The LEFT JOIN keeps tasks that have no checklist line, ordered by task code. T3 has
            // RC3; T4 has none, which leaves the trailing space.
            Assert.Equal("T3 RC3 | T4 ", ClientUser.Rows(company, @"SELECT t.""U_TaskCode"", c.""U_CheckCode"" FROM ""@DORBEFEN_MTR9"" t " +
                @"LEFT JOIN ""@DORBEFEN_MTR10"" c ON c.""DocEntry"" = t.""DocEntry"" AND c.""U_RouteTaskLineNum"" = t.""LineId"" ORDER BY 1"));
            user.Form("DORBEFEN_MainOrd").Close();
        }
    }
}
