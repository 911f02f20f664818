// The work registration screen: a manufacturing order chosen on an order line takes its routing, and the
// routing's operations of that order open in the data selector; the operation picked there becomes the line's
// routing operation.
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
    public class WorkRegistrationOperationPickTests
    {
        [Fact]
        public void TheOperationPickedInTheDataSelectorBecomesTheOrderLinesOperation()
        {
            // The database holds only the work registration, manufacturing order and operations
            // tables that these inserts need.
            Company company = FreshDatabase.Make("sbo_test_manufacturingorder_wrgopr", "WorkRegistration", "ManufacturingOrder", "Operations");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_RtgCode\") VALUES (7, 7, 'FG', 'R1')");
                // Order 7 has two routing operations on R1: CUT as routing operation 1 and WELD as
                // routing operation 2.
                rs.DoQuery("INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RtgCode\") VALUES (7, 1, 1, 1, 'CUT', 'R1'), (7, 2, 2, 2, 'WELD', 'R1')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('CUT', 'CUT', 'CUT', 'Cutting'), ('WELD', 'WELD', 'WELD', 'Welding')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // Commands.Run is reached through reflection and drives the screen by verb name
                // and string arguments.
                var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_54").LoadForm();
                // The right click on row 1 of the order column and the menu 1292 on the form come
                // before the choose, which enters order 7 in that cell.
                run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "wrgMOrMtx", "morDcECol", "1" } });
                run.Invoke(null, new object[] { application, "menu", new List<string> { "1292", form.UniqueID } });
                run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "wrgMOrMtx", "morDcECol", "1", "7" } });
                // After the choose, the active form must be the data selector, listing order 7's
                // routing operations with their names. Index 1 is WELD, shown as Welding.
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                Assert.Equal("Welding", selector.DataSources.DataTables.Item("dataTable").GetValue("U_OprName", 1));
                // Grid row 1 is pressed, then selectBtn, which hands the pick back to the work
                // registration form.
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
                run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });

                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_WRG1");
                // Row 0 of the line data source is matrix row 1. It gets order 7, the routing R1
                // taken from the order header, and routing operation 2, which is WELD's code, not
                // its line position.
                Assert.Equal("7", lines.GetValue("U_DocEntry", 0).Trim());
                Assert.Equal("R1", lines.GetValue("U_RtgCode", 0).Trim());
                Assert.Equal("2", lines.GetValue("U_RtgOprCode", 0).Trim());
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
