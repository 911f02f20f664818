/*
 * Opens the simple production planning screen and its operations selector on the client each test
 * connects to, checking what the screens show. Every test repeats the same start: connect, set
 * ConnectionHolder.Application, load the UI assembly, then make the two register calls. The two
 * selector tests fill the planning screen's statusDt and store it in the transferer's static
 * CurrentDataTable before dispatching sppSelFrm, so the selector gets the table as its opener
 * would hand it. That field is static, so whichever test set it last decides what the next
 * selector sees.
 */
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The simple production planning screen (menu DORBEFEN_23), opened behind the licence check:
    /// its initializer selects the status tab and binds the status matrix's columns to the
    /// statusDt table, so what the planning writes into that table shows in the matrix.
    /// </summary>
    public class SimpleProductionPlanningScreenTests
    {
        [Fact]
        public void TheScreenOpensOnItsStatusTabWithTheStatusMatrixShowingTheStatusTable()
        {
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The UI assembly is loaded before the register calls, so its types are already in the
            // app domain when they run.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The DORBEFEN_23 entry is added under FatherUID 4352 before the dispatch. The
            // selector tests below dispatch the same uid without adding it.
            string menus = "<Application><Menus><action type=\"add\">" +
                "<Menu UniqueID=\"DORBEFEN_23\" FatherUID=\"4352\" String=\"Simple Production Planning\"/>" +
                "</action></Menus></Application>";
            application.LoadBatchActions(ref menus);

            Form form = FormDispatcher.Dispatch("DORBEFEN_23").LoadForm();
            Assert.Equal("DORBEFEN_SimpleProdPlan", form.TypeEx);
            Assert.True(form.Visible);
            Assert.True(((Folder)form.Items.Item("sppStsTab").Specific).Selected);

            DataTable status = form.DataSources.DataTables.Item("statusDt");
            // Rows.Add(1) appends a single row at table index 0, while matrix rows count from 1.
            // The values set at row 0 are therefore read back from cell 1 below.
            status.Rows.Add(1);
            status.SetValue("morDcECol", 0, 42);
            status.SetValue("oprCodCol", 0, "CUT");
            Matrix matrix = (Matrix)form.Items.Item("sppStsMtx").Specific;
            // LoadFromDataSource copies statusDt into the matrix. The asserts pass only if
            // morDcECol and oprCodCol are bound to the table's columns of the same names.
            matrix.LoadFromDataSource();
            Assert.Equal(1, matrix.RowCount);
            // The integer 42 set in the table comes back as the edit text's string "42".
            Assert.Equal("42", ((EditText)matrix.Columns.Item("morDcECol").Cells.Item(1).Specific).Value);
            Assert.Equal("CUT", ((EditText)matrix.Columns.Item("oprCodCol").Cells.Item(1).Specific).Value);
            form.Close();
        }

        // The operations selector (sppSelFrm) opened with the planning screen's status table handed over by the
        // transferer lists the operations not yet assigned, numbered anew, and lets one be selected.
        [Fact]
        public void TheSelectorListsThePlanningsUnassignedOperations()
        {
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Form planning = FormDispatcher.Dispatch("DORBEFEN_23").LoadForm();
            DataTable status = planning.DataSources.DataTables.Item("statusDt");
            // Two rows from 7 + row: row 0 is 7, CUT, assigned Y, and row 1 is 8, BAKE, assigned
            // N.
            status.Rows.Add(2);
            foreach (int row in new[] { 0, 1 })
            {
                status.SetValue("morDcECol", row, 7 + row);
                status.SetValue("oprCodCol", row, row == 0 ? "CUT" : "BAKE");
                status.SetValue("oprAsgCol", row, row == 0 ? "Y" : "N");
            }
            // The static field is set by reflection with a null target, and this must happen
            // before sppSelFrm is dispatched.
            Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.Helpers.SimpleProductionPlanningDataTransferer")
                .GetField("CurrentDataTable").SetValue(null, status);

            Form selector = FormDispatcher.Dispatch("sppSelFrm").LoadForm();
            Matrix operations = (Matrix)selector.Items.Item("operMtx").Specific;
            // Only BAKE is unassigned, so it is the matrix's first row: rowNoCol restarts at 1,
            // while morDcECol keeps the 8 it had in table row 1.
            Assert.Equal("1 8 BAKE", string.Join(" ", new[] { "rowNoCol", "morDcECol", "oprCodCol" }
                .Select(column => ((EditText)operations.Columns.Item(column).Cells.Item(1).Specific).Value)));
            Assert.True(selector.Items.Item("selectBtn").Enabled);
        }

        // A planning whose operations are all assigned hands over no operation to select: the selector's
        // matrix is empty and its select button disabled.
        [Fact]
        public void TheSelectorOffersNothingWhenEveryOperationIsAssigned()
        {
            var api = new SboGuiApi();
            api.Connect("0");
            Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Form planning = FormDispatcher.Dispatch("DORBEFEN_23").LoadForm();
            DataTable status = planning.DataSources.DataTables.Item("statusDt");
            // A single row, assigned Y, leaves no unassigned operation to hand over.
            status.Rows.Add(1);
            status.SetValue("morDcECol", 0, 7);
            status.SetValue("oprCodCol", 0, "CUT");
            status.SetValue("oprAsgCol", 0, "Y");
            Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.Helpers.SimpleProductionPlanningDataTransferer")
                .GetField("CurrentDataTable").SetValue(null, status);

            Form selector = FormDispatcher.Dispatch("sppSelFrm").LoadForm();
            Assert.Equal(0, ((Matrix)selector.Items.Item("operMtx").Specific).RowCount);
            Assert.False(selector.Items.Item("selectBtn").Enabled);
        }
    }
}
