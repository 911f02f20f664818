// The item mass replace screen (form DORBEFEN_ItemMassRep): the original item picked lists the bills of
// materials that use it in its default revision; OK replaces it there by the new item (made on Item Master Data) and the
// summary (form DORBEFEN_IMSS) lists each bill replaced.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class ItemMassReplaceTests
    {
        /// <summary>
        /// Makes and seeds the test database, starts the UI and opens the mass replace screen with
        /// MR-OLD chosen as the original item; the application, company and Run come back through
        /// out parameters so each test keeps driving the same session and disconnects the company
        /// itself.
        /// </summary>
        static Gui.Form OpenWithOriginalPicked(string database, out Gui.Application application, out Company company, out MethodInfo run)
        {
            company = FreshDatabase.Make(database, "BillOfMaterials", "ItemDetails");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"DfltWH\") VALUES ('MR-FG', 'Product', '01'), ('MR-OLD', 'Old part', '01'); UPDATE \"OADM\" SET \"DfltWhs\" = '01'; " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('D1', 'D1', 'MR-OLD'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\", \"U_Default\") VALUES ('D1', 1, 'R1', 'First', 'Y'); " +
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'MR-FG', 'R1'); " +
                "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Factor\", \"U_WhsCode\") " +
                "VALUES ('B1', 1, 1, 10, 'MR-OLD', 'R1', 2, 1, '01')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Run is found by reflection as the non-public static method of SAPbouiCOM.Commands
            // that replays user commands.
            run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_3").LoadForm();
            // MR-OLD is picked with 'choose' on the original item box, as a user would through its
            // list; the tests rely on this pick to fill the revision and the list of bills.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "OrgItmTbx", "MR-OLD" } });
            return form;
        }

        [Fact]
        public void TheOriginalItemPickedListsTheBillsThatUseIt()
        {
            // The application and Run are discarded because this test only reads what the pick put
            // on the screen.
            Gui.Form form = OpenWithOriginalPicked("sbo_test_billofmaterials_list", out _, out Company company, out _);
            try
            {
                Gui.DataTable boms = form.DataSources.DataTables.Item("BomsDt");
                // R1 is the revision marked default in MR-OLD's item details, so the pick fills
                // OrgRev with it.
                Assert.Equal("R1", form.DataSources.UserDataSources.Item("OrgRev").ValueEx);
                // Exactly one row, since B1 is the only bill with a line using MR-OLD in R1;
                // BomCodeCol and ItmCodeCol give B1 and its item MR-FG.
                Assert.Equal(1, boms.Rows.Count);
                Assert.Equal("B1", boms.GetValue("BomCodeCol", 0));
                Assert.Equal("MR-FG", boms.GetValue("ItmCodeCol", 0));
                // SeqCol carries the line's sequence, 10 in the seed, read back as an int.
                Assert.Equal(10, (int)boms.GetValue("SeqCol", 0));
            }
            finally
            {
                // Disconnecting in finally releases the company connection even when an assertion
                // fails.
                company.Disconnect();
            }
        }

        [Fact]
        public void OkReplacesTheItemInTheBillAndTheSummaryListsIt()
        {
            Gui.Form form = OpenWithOriginalPicked("sbo_test_billofmaterials_replace", out Gui.Application application, out Company company, out MethodInfo run);
            try
            {
                // The new item made on Item Master Data, with the company's default warehouse.
                foreach (var action in new[] { new[] { "menu", "3073" }, new[] { "menu", "1282" }, new[] { "set", "150", "5", "MR-NEW" }, new[] { "press", "150", "1" } })
                    run.Invoke(null, new object[] { application, action[0], action.Skip(1).ToList() });
                // MR-NEW was never seeded; it exists only because of the Item Master Data steps
                // just above, so it can now be chosen as the new item.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "NewItmTbx", "MR-NEW" } });
                // Pressing item 1 of the screen confirms the replacement.
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Reads back B1's line: the item is swapped to MR-NEW while the seeded quantity of
                // 2 is kept.
                rs.DoQuery("SELECT \"U_ItemCode\", \"U_Quantity\" FROM \"@DORBEFEN_BOM1\" WHERE \"Code\" = 'B1'");
                Assert.Equal("MR-NEW", rs.Fields.Item(0).Value);
                Assert.Equal(2.0, System.Convert.ToDouble(rs.Fields.Item(1).Value));
                // The summary must be the active form right after the press; the first row of its
                // summary table carries MR-FG, the item of bill B1, in bomCode.
                Gui.Form summary = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_IMSS", summary.TypeEx);
                Assert.Equal("MR-FG", summary.DataSources.DataTables.Item("summary").GetValue("bomCode", 0));
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void ABillRemovedAfterItWasListedIsReportedOnce()
        {
            Gui.Form form = OpenWithOriginalPicked("sbo_test_billofmaterials_gone", out Gui.Application application, out Company company, out MethodInfo run);
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"DfltWH\") VALUES ('MR-NEW', 'New part', '01'); " +
                    "DELETE FROM \"@DORBEFEN_BOM1\" WHERE \"Code\" = 'B1'; DELETE FROM \"@DORBEFEN_OBOM\" WHERE \"Code\" = 'B1'");
                // At this point B1 was listed by the pick but is gone from both bill tables, and
                // MR-NEW was inserted straight into OITM rather than made on Item Master Data.
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "NewItmTbx", "MR-NEW" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });

                Gui.Form summary = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_IMSS", summary.TypeEx);
                // The vanished bill still yields exactly one summary row, neither none nor a
                // repeat.
                Assert.Equal(1, summary.DataSources.DataTables.Item("summary").Rows.Count);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
