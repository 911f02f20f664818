// The manufacturing order's right-click entry "actual tasks report" (menu handler .27) opens the task progress
// report (DORBEFEN_MORATRpt) for the order: its tasks with their recordings', shop floor and down time state.
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Seeds two orders with task lines, time recordings, a temporary time entry and down times,
    /// opens order 1, triggers the report through a right click, and checks one report row per task
    /// of that order.
    /// </summary>
    public class ManufacturingActualTaskProgressReportTests
    {
        [Fact]
        public void TheOrdersRightClickEntryListsItsTasksProgress()
        {
            // Builds the database with user fields on OITB and the tables of the listed modules;
            // the last entry is given as a full type name rather than a short module name.
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_manufacturingorder_rpt", new[] { "OITB" }, "ManufacturingOrder", "ItemDetails", "Configuration",
                "ManufacturingRelations", "Operations", "Resources", "Costing.ResourceCosting", "Costing.ItemCosting", "OperationTimeRecordings", "Substitute",
                "DownTime", "CylaLia.GarveLio.Database.Tables.TimeRecordingTempEntry");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string sql in new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 'R1', 5, 'RL'), (2, 2, 'OTHER', 'R1', 1, 'RL')",
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_OprCode\", \"U_RscCode\", \"U_RunStartDate\", \"U_RunStartTime\") " +
                    "VALUES (1, 1, 1, 'CUT', 'SAW', '2026-12-01', 830), (1, 2, 2, 'WELD', 'ROBOT', '2026-12-01', 1015), (1, 3, 3, 'PACK', 'TABLE', '2026-12-02', 700), (2, 1, 1, 'MIX', 'MIXER', '2026-12-01', 600)",
                "INSERT INTO \"@DORBEFEN_OTR1\" (\"DocEntry\", \"LineId\", \"U_BaseEntry\", \"U_BaseLineNum\", \"U_RscCode\", \"U_CloseTask\") VALUES (1, 1, 1, 1, 'SAW', 'N'), (1, 2, 1, 1, 'SAW', 'Y'), (2, 1, 1, 2, 'ROBOT', 'N')",
                "INSERT INTO \"@DORBEFEN_OTRT\" (\"Code\", \"Name\", \"U_BaseEntry\", \"U_RscLine\", \"U_EmplID\") VALUES ('T1', 'T1', 1, 2, 7)",
                "INSERT INTO \"@DORBEFEN_ODTM\" (\"DocEntry\", \"DocNum\", \"U_MorDE\", \"U_RscLine\", \"U_Status\") VALUES (1, 1, 1, 2, 'F'), (2, 2, 1, 2, 'I')",
            })
                rs.DoQuery(sql);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form order = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            // Find mode with DocEntry 1 and OK loads order 1, so the right click below happens on
            // a loaded order.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)order.Items.Item("docEntry").Specific).Value = "1";
            order.Items.Item("1").Click();

            // The handler picks the report entry for the user: on the before-action right click on
            // the order form, it activates the report's menu; bubble stays true so the right click
            // goes on as usual.
            Gui.RightClickEventHandler click = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == order.UniqueID) application.ActivateMenuItem("DORBEFEN_MORATReport");
            };
            application.RightClickEvent += click;
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "rclick", new[] { order.UniqueID, "docEntry" }.ToList() });
            // The handler is removed right away so it does not fire on later right clicks.
            application.RightClickEvent -= click;

            // Single throws unless exactly one report form is open.
            Gui.Form report = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i)).Single(f => f.TypeEx == "DORBEFEN_MORATRpt");
            Gui.DataTable data = ((Gui.Grid)report.Items.Item("Rpt").Specific).DataTable;
            Assert.Equal(new[] { "CUT SAW FG 08:30 C N ", "WELD ROBOT FG 10:15 S Y I", "PACK TABLE FG 07:00 N N " },
                Enumerable.Range(0, data.Rows.Count).Select(i => string.Join(" ", new[] { "U_OprCode", "U_RscCode", "U_ItemCode", "U_RunStartTime", "Stats", "Assigned", "DownStatus" }
                    .Select(c => data.GetValue(c, i).ToString()))).ToArray());
            Assert.True(report.Visible);
        }
    }
}
