// The operation time recording screen's line pick (item handler pieces .5-.7) and its right-click menu
// (OperationTimeRecordingContextMenuInitializer): an order's operation resource line picked from the
// order column's list (its second line) becomes a recording line of its planned times, and a right click on a line with a
// resource offers its employee times (on the adjustment screen too); a line's changed times set its working hours.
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Each test builds its own database and loads the recording screen through Open, then drives
    /// the screen through the reflected command runner and checks data sources or the form that
    /// opens.
    /// </summary>
    public class OperationTimeRecordingsSelectorTests
    {
        /// <summary>
        /// Looked up once for the class; the method is static and non-public, so both binding flags
        /// are needed to find it.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
        /// <summary>
        /// Set by Open and passed to every command, so Open must run before any call to Run.
        /// </summary>
        Gui.Application application;

        /// <summary>
        /// The first word is the verb and the rest are its arguments: Run("press", id, "grid", "1")
        /// invokes with "press" and the list {id, "grid", "1"}; with no words, words[0] throws.
        /// </summary>
        void Run(params string[] words) => run.Invoke(null, new object[] { application, words[0], new List<string>(words).GetRange(1, words.Length - 1) });

        /// <summary>The recording screen (behind the licence check) on a database of its own, with one line (and the empty one after it).</summary>
        Gui.Form Open(string database, string rows)
        {
            // Creates the database with the tables of the listed objects, then runs rows on it:
            // real inserts, or "SELECT 1" where a test needs no data.
            Company company = FreshDatabase.Make(database, "OperationTimeRecordings", "OperationTimeRecordingsAdjustment", "ManufacturingOrder", "Operations", "Resources");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(rows);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Connection setup and event registration come before the screen is loaded, and the
            // loaded form is returned.
            return FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
        }

        [Fact]
        public void TheOrdersOperationLinePickedBecomesARecordingLineOfItsRunTime()
        {
            // Order 7 (DocNum 17) has two operations; its resource lines are SAW for CUT, with no
            // times, and MILL for PACK with run total 7200, 2 resources, 14 Dec 2026 from 800 to
            // 1000, and quantity 5.
            Gui.Form form = Open("sbo_test_manufacturingorder_sel",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 17, 'FG'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\") VALUES (7, 1, 1, 1, 'CUT', 10), (7, 2, 2, 2, 'PACK', 20); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RunTime\", \"U_RunTotal\", \"U_NrOfResources\", \"U_Qty\", " +
                "\"U_RunStartDate\", \"U_RunStartTime\", \"U_RunEndDate\", \"U_RunEndTime\") VALUES (7, 1, 3, 1, 'CUT', 'SAW', 0, 0, 1, 5, NULL, 0, NULL, 0), (7, 2, 4, 2, 'PACK', 'MILL', 2, 7200, 2, 5, '2026-12-14', 800, '2026-12-14', 1000)");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            // The matrix needs a row to choose on, so a record is inserted at 0 if the data source
            // came up empty.
            if (lines.Size == 0) lines.InsertRecord(0);
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();

            // Choosing on row 1 of the bdcol column opens the data selector form, which becomes
            // the active form.
            Run("choose", form.UniqueID, "lines", "bdcol", "1", "x");
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            // Grid row "1" is the order's second resource line, MILL; selectBtn confirms the pick.
            Run("press", selector.UniqueID, "grid", "1");
            Run("press", selector.UniqueID, "selectBtn");

            // Every expected value comes from the MILL line: DocNum 17, PACK, MILL, time type R, 2
            // resources, start date 20261214, start 800, end 1000, and the quantity 5 as
            // U_ReceiptedQty.
            Assert.Equal("17 PACK MILL R 2 20261214 800 1000 5", string.Join(" ", lines.GetValue("U_BaseDocNum", 0).Trim(), lines.GetValue("U_OprCode", 0).Trim(),
                lines.GetValue("U_RscCode", 0).Trim(), lines.GetValue("U_TimeType", 0).Trim(), lines.GetValue("U_NrOfResources", 0).Trim(), lines.GetValue("U_StartDate", 0).Trim(),
                lines.GetValue("U_StartTime", 0).Trim(), lines.GetValue("U_EndTime", 0).Trim(), lines.GetValue("U_ReceiptedQty", 0).Trim()));
            // The picked order's DocNum also lands in the header's U_Ref2.
            Assert.Equal("17", form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR").GetValue("U_Ref2", 0).Trim());
        }

        [Fact]
        public void ARightClickOnALineWithAResourceOffersItsEmployeeTimes()
        {
            // No rows are needed, because the line is written straight into the data source below.
            Gui.Form form = Open("sbo_test_manufacturingorder_rcl", "SELECT 1");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            if (lines.Size == 0) lines.InsertRecord(0);
            lines.SetValue("U_LineNum", 0, "1");
            lines.SetValue("U_OprCode", 0, "CUT");
            lines.SetValue("U_RscCode", 0, "SAW");
            var matrix = (Gui.Matrix)form.Items.Item("lines").Specific;
            matrix.LoadFromDataSource();
            // Row 1, the line with resource SAW, is selected so the right click lands on a line
            // that has a resource.
            matrix.SelectRow(1, true, false);
            bool picked = false;
            // The user picks the entry while the context menu is up.
            Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Bubbling stays on so the context menu opens as usual.
                bubble = true;
                // The handler acts once, in the before phase, for this form only, and only when
                // the employee time entry is on the form's menu; the entry being there is what
                // shows the line's resource caused it to be offered.
                if (info.BeforeAction && info.FormUID == form.UniqueID && !picked && form.Menu.Exists("DORBEFEN_EmplTimeRec"))
                {
                    picked = true;
                    Run("menu", "DORBEFEN_EmplTimeRec", form.UniqueID);
                }
            };
            // The handler is attached only around the right click and removed right after it, so
            // it cannot fire on later events of the same application.
            application.RightClickEvent += pick;
            Run("rclick", form.UniqueID, "lines", "rccol", "1");
            application.RightClickEvent -= pick;

            // If picked is still false, the entry never appeared on the menu.
            Assert.True(picked);
            Gui.Form employees = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_EmplTimeRec", employees.TypeEx);
            // The employee times form carries the clicked line's resource, SAW, in its ResCode
            // user data source.
            Assert.Equal("SAW", employees.DataSources.UserDataSources.Item("ResCode").ValueEx);
        }

        [Fact]
        public void ARightClickOnAnAdjustmentLineWithAResourceOffersItsEmployeeTimes()
        {
            Open("sbo_test_manufacturingorder_arc", "SELECT 1");
            // The adjustment screen is loaded on the connection and registrations that Open set
            // up; its lines are held in @DORBEFEN_ATR1.
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_87").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");
            if (lines.Size == 0) lines.InsertRecord(0);
            lines.SetValue("U_LineNum", 0, "1");
            lines.SetValue("U_RscCode", 0, "SAW");
            var matrix = (Gui.Matrix)form.Items.Item("lines").Specific;
            matrix.LoadFromDataSource();
            matrix.SelectRow(1, true, false);
            bool picked = false;
            Gui.RightClickEventHandler pick = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID && !picked && form.Menu.Exists("DORBEFEN_EmplTimeRecAdj"))
                {
                    picked = true;
                    Run("menu", "DORBEFEN_EmplTimeRecAdj", form.UniqueID);
                }
            };
            application.RightClickEvent += pick;
            Run("rclick", form.UniqueID, "lines", "rccol", "1");
            application.RightClickEvent -= pick;

            Assert.True(picked);
            Gui.Form employees = application.Forms.ActiveForm;
            // The adjustment entry opens a form whose type, DORBEFEN_OprTRecAdjE, differs from the
            // menu entry's id.
            Assert.Equal("DORBEFEN_OprTRecAdjE", employees.TypeEx);
            Assert.Equal("SAW", employees.DataSources.UserDataSources.Item("ResCode").ValueEx);
        }

        [Fact]
        public void ALinesChangedEndTimeSetsItsWorkingHours()
        {
            Gui.Form form = Open("sbo_test_manufacturingorder_dur2", "SELECT 1");
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            if (lines.Size == 0) lines.InsertRecord(0);
            lines.SetValue("U_LineNum", 0, "1");
            lines.SetValue("U_RscCode", 0, "SAW");
            lines.SetValue("U_StartDate", 0, "20261214");
            lines.SetValue("U_StartTime", 0, "800");
            lines.SetValue("U_EndDate", 0, "20261214");
            // The line runs from 800 to 1130 on the same day.
            lines.SetValue("U_EndTime", 0, "1130");
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();

            // The end time typed (as the data source holds it).
            Run("cell", form.UniqueID, "lines", "etcol", "1", "1130");

            // From 8:00 to 11:30 is 3.5 hours, which is 12600 when counted in seconds; the value
            // is parsed with the invariant culture so that the decimal separator does not depend
            // on the machine.
            Assert.Equal(12600.0, double.Parse(lines.GetValue("U_WorkingHours", 0), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
