// The sales order's right-click entry "manufacturing orders for the document" (morCrtDoc, SalesOrderContextMenuEventHandler.2):
// on a saved order it makes an unsaved order for each line's item from its bill, with the orders of its semi-products,
// schedules them and opens the scheduling board with them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class SalesOrderManufacturingOrdersEntryTests
    {
        [Fact]
        public void TheDocumentsEntryOpensTheBoardWithTheLinesOrderAndItsSemiProductsOrder()
        {
            RunTheDocumentsEntry("sbo_test_sapmrp_doc", "SOCTX", (application, form) => { });
        }

        /// <summary>With a diagnostic session on, the board's opening is recorded; a double click on its row in the debug
        /// session screen (DebugSessionEventHandler) opens the board again from the recorded lines.</summary>
        [Fact]
        public void TheRecordedBoardOpeningIsReplayedFromTheDebugSessionScreen()
        {
            DiagnosticManager.AddsDebugSession(string.Empty, new PFUIDebugSession(string.Empty));
            try
            {
                RunTheDocumentsEntry("sbo_test_sapmrp_debug", "DEBUG", (application, form) =>
                {
                    int boards = application.Forms.Cast<Gui.Form>().Count(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
                    Gui.Form debug = FormDispatcher.Dispatch("CT_Debug").LoadForm();
                    typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions").GetMethod("ClickCell", BindingFlags.Static | BindingFlags.NonPublic)
                        .Invoke(null, new object[] { debug.Items.Item("Grid"), "Type", 0, Gui.BoCellClickType.ct_Double });
                    Assert.Equal(boards + 1, application.Forms.Cast<Gui.Form>().Count(f => f.TypeEx == "DORBEFEN_MORSEMRESH"));
                });
            }
            finally
            {
                DiagnosticManager.RemovesDebugSession(string.Empty);
            }
        }

        private static void RunTheDocumentsEntry(string database, string uid, System.Action<Gui.Application, Gui.Form> then)
        {
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "ORDR", "RDR1", "OADP", "OCRD" },
                "ManufacturingOrder", "Resources", "Configuration", "OperationTimeRecordings", "BillOfMaterials", "Routings", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OCRD\" (\"CardCode\", \"U_DfltPrty\") VALUES ('C1', 4)");
                rs.DoQuery("INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\", \"CardCode\", \"DocStatus\") VALUES (5, 15, 'C1', 'O')");
                rs.DoQuery("INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\", \"InvQty\", \"WhsCode\", \"ShipDate\", \"U_Revision\", \"U_DelTime\", \"U_RecDate\", \"U_RecTime\") " +
                    "VALUES (5, 0, 'FG', 3, 3, '01', '2027-03-20', 'code00', 1000, '2027-03-10', 800)");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-FG', 'B-FG', 'FG', 'code00', 1), ('B-SEMI', 'B-SEMI', 'SEMI', 'code00', 1)");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-FG', 1, 'SEMI', 'code00', 2)");

                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                string xml = "<Application><forms><action type=\"add\"><form uid=\"" + uid + "\" FormType=\"139\" title=\"Sales Order\">" +
                    "<datasources><dbdatasources><action type=\"add\"><datasource tablename=\"ORDR\"/><datasource tablename=\"RDR1\"/></action></dbdatasources></datasources>" +
                    "<items><action type=\"add\"><item uid=\"4\" type=\"16\"><specific><databind databound=\"1\" table=\"ORDR\" alias=\"CardCode\"/></specific></item>" +
                    "<item uid=\"40\" type=\"113\"><specific/></item><item uid=\"12\" type=\"16\"><specific/></item><item uid=\"13\" type=\"8\"><specific/></item>" +
                    "<item uid=\"46\" type=\"16\"><specific/></item><item uid=\"86\" type=\"8\"><specific/></item><item uid=\"138\" type=\"99\"><specific/></item>" +
                    "<item uid=\"38\" type=\"127\" left=\"5\" top=\"40\" width=\"500\" height=\"100\"><specific><columns><action type=\"add\">" +
                    "<column uid=\"1\" type=\"16\"><databind databound=\"1\" table=\"RDR1\" alias=\"ItemCode\"/></column>" +
                    "<column uid=\"U_Revision\" type=\"16\"><databind databound=\"1\" table=\"RDR1\" alias=\"U_Revision\"/></column>" +
                    "<column uid=\"U_RevisionName\" type=\"16\"><databind databound=\"1\" table=\"RDR1\" alias=\"U_RevisionName\"/></column>" +
                    "</action></columns></specific></item></action></items></form></action></forms></Application>";
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item(uid);
                foreach (string table in new[] { "ORDR", "RDR1" })
                {
                    var conditions = (Gui.Conditions)application.CreateObject(Gui.BoCreatableObjectType.cot_Conditions);
                    Gui.Condition condition = conditions.Add();
                    condition.Alias = "DocEntry";
                    condition.Operation = Gui.BoConditionOperation.co_EQUAL;
                    condition.CondVal = "5";
                    form.DataSources.DBDataSources.Item(table).Query(conditions);
                }
                ((Gui.Matrix)form.Items.Item("38").Specific).LoadFromDataSource();
                form.Mode = Gui.BoFormMode.fm_OK_MODE;

                // The user picks the entry while the context menu is up.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
                application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && info.FormUID == form.UniqueID)
                        run.Invoke(null, new object[] { application, "menu", new List<string> { "morCrtDoc", form.UniqueID } });
                };
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "38", "1", "1" } });

                Gui.Form board = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORSEMRESH");
                Gui.DataTable rows = board.DataSources.DataTables.Item("Data");
                Assert.Equal(new[] { "FG 3 15 4", "SEMI 6 0 4" }, Enumerable.Range(0, rows.Rows.Count)
                    .Select(i => $"{rows.GetValue("ItemCode", i)} {rows.GetValue("Quantity", i)} {rows.GetValue("SalesOrder", i)} {rows.GetValue("Priority", i)}").ToArray());
                then(application, form);
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
