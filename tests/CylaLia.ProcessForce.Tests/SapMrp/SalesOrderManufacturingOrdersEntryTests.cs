// The sales order's right-click entry "manufacturing orders for the document" (morCrtDoc, SalesOrderContextMenuEventHandler.MenuEvents):
// on a saved order it makes an unsaved order for each line's item from its bill, with the orders of its semi-products,
// schedules them and opens the scheduling board with them.
using System.Linq;
using System.Reflection;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Diagnostics;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    public class SalesOrderManufacturingOrdersEntryTests
    {
        [Fact]
        public void TheDocumentsEntryOpensTheBoardWithTheLinesOrderAndItsSemiProductsOrder()
        {
            RunTheDocumentsEntry("sbo_test_sapmrp_doc", (application, form) => { });
        }

        /// <summary>With a diagnostic session on, the board's opening is recorded; a double click on its row in the debug
        /// session screen (DebugSessionEventHandler) opens the board again from the recorded lines.</summary>
        [Fact]
        public void TheRecordedBoardOpeningIsReplayedFromTheDebugSessionScreen()
        {
            DiagnosticManager.AddsDebugSession(string.Empty, new PFUIDebugSession(string.Empty));
            try
            {
                RunTheDocumentsEntry("sbo_test_sapmrp_debug", (application, form) =>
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

        private static void RunTheDocumentsEntry(string database, System.Action<Gui.Application, Gui.Form> then)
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

                // The saved order on the client's screen; the user picks the entry from the right click on its line.
                var user = new ClientUser();
                Gui.Application application = user.Application;
                Gui.Form form = application.OpenForm(Gui.BoFormObjectEnum.fo_Order, "", "5");
                user.Do("rclick", form.UniqueID, "38", "1", "1");
                user.Do("menu", "morCrtDoc", form.UniqueID);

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
