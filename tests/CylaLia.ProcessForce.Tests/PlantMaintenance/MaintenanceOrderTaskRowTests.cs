// The maintenance order screen's row press (MaintenanceOrderEventHandler.ClickEvents, on the row number column "RowNo"):
// a task row shows its task's checklist lines, a route order row shows the tasks of the order it names; another order
// found shows no checklist line of the order before; a checklist line edited on a found order is saved under its task,
// as are the lines typed into the checklist's and route checklist's entry rows and a copy's code; a task code typed
// before a row press is kept; a copy of the blank entry row is saved with its yes/no fields at their default, N.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    public class MaintenanceOrderTaskRowTests
    {
        [Fact]
        public void ThePressedTaskRowShowsItsChecklistAndTheRouteRowItsTasks()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_morow", "PlantMaintenance", "CommonMasterData");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Two orders are seeded, DocEntry 1 and 2, both for PUMP.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OMTR\" (\"DocEntry\", \"DocNum\", \"U_MICode\", \"U_MOStatus\") VALUES (1, 1, 'PUMP', 'RL'), (2, 2, 'PUMP', 'RL')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MTR1\" (\"DocEntry\", \"LineId\", \"U_TaskCode\") VALUES (1, 1, 'OIL'), (1, 2, 'BELT'), (2, 1, 'SEAL')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MTR2\" (\"DocEntry\", \"LineId\", \"U_TaskLineNum\", \"U_CheckCode\", \"U_Type\") VALUES " +
                "(1, 1, 1, 'OIL-LEVEL', 'CI'), (1, 2, 2, 'BELT-WEAR', 'CI'), (1, 3, 2, 'BELT-TENSION', 'CI')");
            // Order 1's route line names order 2 in U_MO, and that link is what lets the route row
            // show SEAL later.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_MTR8\" (\"DocEntry\", \"LineId\", \"U_Code\", \"U_MO\") VALUES (1, 1, 'ROUTE1', '2')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainOrd").LoadForm();
                // The menu command 1290 sent with the form's id must land on order 1, which the
                // DocEntry assert checks.
                run.Invoke(null, new object[] { application, "menu", new List<string> { "1290", form.UniqueID } });
                Assert.Equal("1", form.DataSources.DBDataSources.Item("@DORBEFEN_OMTR").GetValue("DocEntry", 0).Trim());

                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "DORBEFEN_MTR1", "2" } });
                var checklist = (Gui.Matrix)form.Items.Item("CheckMtx").Specific;
                var shown = new List<string>();
                // Matrix rows count from 1, and every row is read, including the trailing blank
                // one.
                for (int row = 1; row <= checklist.RowCount; row++)
                    shown.Add(((Gui.EditText)checklist.Columns.Item("CheckCode").Cells.Item(row).Specific).Value.Trim());
                // task 2's lines, then the empty row for a new line
                Assert.Equal(new[] { "BELT-WEAR", "BELT-TENSION", "" }, shown);

                // Route row 1 names order 2, so RouteTasks must list order 2's single task, SEAL,
                // and none of order 1's tasks.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "DORBEFEN_MTR8", "1" } });
                var routeTasks = (Gui.Matrix)form.Items.Item("RouteTasks").Specific;
                Assert.Equal(1, routeTasks.RowCount);
                Assert.Equal("SEAL", ((Gui.EditText)routeTasks.Columns.Item("TaskCode").Cells.Item(1).Specific).Value.Trim());

                // another order found shows no checklist line of the task shown before
                run.Invoke(null, new object[] { application, "menu", new List<string> { "1281", form.UniqueID } });
                run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "DocNumTbx", "2" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
                // Order 2 has no MTR2 lines, so the same CheckMtx matrix fetched earlier must be
                // emptied rather than keep showing BELT's lines.
                Assert.Equal(0, checklist.RowCount);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AChecklistLineEditedOnAFoundOrderIsSavedUnderItsTask()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_mocheckedit", "PlantMaintenance", "CommonMasterData");
            // ClientUser.Rows also runs the seeding statements: order 1 with tasks OIL and BELT,
            // and one checklist line for each task.
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMTR"" (""DocEntry"", ""DocNum"", ""U_MICode"", ""U_MOStatus"") VALUES (1, 1, 'PUMP', 'RL');
                INSERT INTO ""@DORBEFEN_MTR1"" (""DocEntry"", ""LineId"", ""U_TaskCode"") VALUES (1, 1, 'OIL'), (1, 2, 'BELT');
                INSERT INTO ""@DORBEFEN_MTR2"" (""DocEntry"", ""LineId"", ""U_TaskLineNum"", ""U_CheckCode"", ""U_Type"") VALUES (1, 1, 1, 'OIL-LEVEL', 'CI'), (1, 2, 2, 'BELT-WEAR', 'CI')");
            var user = new ClientUser();
            // Open returns the form id that every later Do call uses to address the order screen.
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "1");
            user.Do("press", order, "1");
            user.Do("press", order, "DORBEFEN_MTR1", "1");
            // Pressing task 1 and then task 2 switches the checklist view, so Findings is typed
            // while BELT's line is shown.
            user.Do("press", order, "DORBEFEN_MTR1", "2");
            user.Do("cell", order, "CheckMtx", "Findings", "1", "worn");
            // Pressing task 1 again moves away from BELT's line, and the typed finding must
            // survive that switch and reach the saved data.
            user.Do("press", order, "DORBEFEN_MTR1", "1");
            user.Do("press", order, "1");

            Assert.Equal("1 1 OIL-LEVEL  | 2 2 BELT-WEAR worn", ClientUser.Rows(company, @"SELECT ""LineId"", ""U_TaskLineNum"", ""U_CheckCode"", ""U_Findings"" FROM ""@DORBEFEN_MTR2"" ORDER BY ""LineId"""));
            user.Form("DORBEFEN_MainOrd").Close();
            company.Disconnect();
        }

        [Fact]
        public void ChecklistLinesTypedOnAFoundOrderAreSaved()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_motyped", "PlantMaintenance", "CommonMasterData");
            ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OMTR"" (""DocEntry"", ""DocNum"", ""U_MICode"", ""U_MOStatus"") VALUES (1, 1, 'PUMP', 'RL');
                INSERT INTO ""@DORBEFEN_MTR1"" (""DocEntry"", ""LineId"", ""U_TaskCode"") VALUES (1, 1, 'OIL');
                INSERT INTO ""@DORBEFEN_MTR8"" (""DocEntry"", ""LineId"", ""U_Code"") VALUES (1, 1, 'ROUTE1');
                INSERT INTO ""@DORBEFEN_MTR9"" (""DocEntry"", ""LineId"", ""U_MainOrderLineNo"", ""U_TaskCode"") VALUES (1, 1, 1, 'SEAL')");
            var user = new ClientUser();
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("menu", "1281");
            user.Do("set", order, "DocNumTbx", "1");
            user.Do("press", order, "1");
            // EstDur is typed as 1:00 and stored in seconds, which gives the 3600 the first assert
            // expects.
            user.Do("cell", order, "DORBEFEN_MTR1", "EstDur", "1", "1:00");
            user.Do("press", order, "DORBEFEN_MTR1", "1");
            // a line typed into the entry row, then a copy of it by the right click's Add, its code typed
            user.Do("cell", order, "CheckMtx", "CheckCode", "1", "OIL-LEVEL");
            user.Do("rclick", order, "CheckMtx", "CheckCode", "1");
            user.Do("menu", "DORBEFEN_MainOrd|CheckMtx|add");
            user.Do("cell", order, "CheckMtx", "CheckCode", "1", "OIL-COLOUR");
            user.Do("press", order, "DORBEFEN_MTR1", "1");
            user.Do("press", order, "DORBEFEN_MTR8", "1");
            user.Do("press", order, "RouteTasks", "1");
            user.Do("cell", order, "RouteCheck", "CheckCode", "1", "SEAL-LEAK");
            user.Do("press", order, "RouteTasks", "1");
            user.Do("press", order, "1");

            Assert.Equal("3600", ClientUser.Rows(company, @"SELECT ""U_EstimatedDuration"" FROM ""@DORBEFEN_MTR1"""));
            // UNION ALL merges checklist table MTR2 with route checklist table MTR10 and orders
            // the result by code, so all three lines appear with line number 1.
            Assert.Equal("1 OIL-COLOUR | 1 OIL-LEVEL | 1 SEAL-LEAK", ClientUser.Rows(company, @"SELECT ""U_TaskLineNum"", ""U_CheckCode"" FROM ""@DORBEFEN_MTR2"" " +
                @"UNION ALL SELECT ""U_RouteTaskLineNum"", ""U_CheckCode"" FROM ""@DORBEFEN_MTR10"" ORDER BY 2"));
            user.Form("DORBEFEN_MainOrd").Close();
            company.Disconnect();
        }

        [Fact]
        public void ATaskCodeTypedBeforeARowPressIsKept()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_motaskcode", "PlantMaintenance", "CommonMasterData");
            var user = new ClientUser();
            string order = user.Open("DORBEFEN_MainOrd");
            // Each pass adds a task row with a right click and menu 1292, then types that row's
            // code: OIL in row 1 and BELT in row 2.
            foreach (string row in new[] { "1", "2" })
            {
                user.Do("rclick", order, "DORBEFEN_MTR1");
                user.Do("menu", "1292");
                user.Do("cell", order, "DORBEFEN_MTR1", "TaskCode", row, row == "1" ? "OIL" : "BELT");
            }
            // The row press comes only after both codes are typed, and the saved rows must still
            // read OIL and then BELT.
            user.Do("press", order, "DORBEFEN_MTR1", "1");
            user.Do("press", order, "1");

            Assert.Equal("OIL | BELT", ClientUser.Rows(company, @"SELECT ""U_TaskCode"" FROM ""@DORBEFEN_MTR1"" ORDER BY ""LineId"""));
            user.Form("DORBEFEN_MainOrd").Close();
            company.Disconnect();
        }

        [Fact]
        public void ACopyOfTheBlankChecklistEntryRowIsSavedNotDone()
        {
            Company company = FreshDatabase.Make("sbo_test_plantmaintenance_moblankcopy", "PlantMaintenance", "CommonMasterData");
            var user = new ClientUser();
            string order = user.Open("DORBEFEN_MainOrd");
            user.Do("rclick", order, "DORBEFEN_MTR1");
            user.Do("menu", "1292");
            // A new order gets task OIL in row 1, and the press on that row shows its empty
            // checklist, ready for OIL-LEVEL in the entry row.
            user.Do("cell", order, "DORBEFEN_MTR1", "TaskCode", "1", "OIL");
            user.Do("press", order, "DORBEFEN_MTR1", "1");
            user.Do("cell", order, "CheckMtx", "CheckCode", "1", "OIL-LEVEL");
            // the right click's Add on the typed line, then on the blank entry row it leaves, the copy's code typed
            foreach (string row in new[] { "1", "3" })
            {
                user.Do("rclick", order, "CheckMtx", "CheckCode", row);
                user.Do("menu", "DORBEFEN_MainOrd|CheckMtx|add");
            }
            user.Do("cell", order, "CheckMtx", "CheckCode", "3", "OIL-COLOUR");
            user.Do("press", order, "DORBEFEN_MTR1", "1");
            user.Do("press", order, "1");

            // The WHERE clause selects only that copy; its RequiredEntry, Done and FollowUp fields
            // must read N, not empty.
            Assert.Equal("OIL-COLOUR N N N", ClientUser.Rows(company, @"SELECT ""U_CheckCode"", ""U_RequiredEntry"", ""U_Done"", ""U_FollowUp"" FROM ""@DORBEFEN_MTR2"" WHERE ""U_CheckCode"" = 'OIL-COLOUR'"));
            user.Form("DORBEFEN_MainOrd").Close();
            company.Disconnect();
        }
    }
}
