// The manufacturing order screen's resource list on a task's resource line (RscCflC, now in the form XML on the
// resource grid's code column): its choose-from-list handler (ManufacturingOrderEventHandler.OnChooseFromListBefore) offers the selected
// operation's resources (the routing's alternatives, else the operation's own lines, @DORBEFEN_OPR2) that are active,
// so an inactive resource of the operation is refused, and the resource picked is the line's resource.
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
    public class ManufacturingOrderResourceListTests
    {
        /// <summary>
        /// Replays a user action through the non-public SAPbouiCOM.Commands.Run. The verb names the
        /// action, and the arguments, form UniqueID first, are passed as one list.
        /// </summary>
        static void Run(Gui.Application application, string verb, params string[] args) =>
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, args.ToList() });

        [Fact]
        public void TheResourceListOffersTheOperationsActiveResources()
        {
            // User fields for OADP are added along with the module tables the screen reads.
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_manufacturingorder_rsc", new[] { "OADP" }, "ManufacturingOrder", "Resources", "Operations", "BillOfMaterials", "ManufacturingRelations");
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'BREAD', 10, 'RL'); " +
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"Name\", \"U_RscCode\", \"U_RscName\", \"U_RscType\", \"U_Activity\") VALUES " +
                "('PRESS', 'PRESS', 'PRESS', 'Press', 'M', 'A'), ('OLD', 'OLD', 'OLD', 'Old press', 'M', 'I'), ('LATHE', 'LATHE', 'LATHE', 'Lathe', 'M', 'A'); " +
                "INSERT INTO \"@DORBEFEN_OPR2\" (\"Code\", \"LineId\", \"U_OprCode\", \"U_RscCode\", \"U_LineNum\") VALUES ('CUT', 1, 'CUT', 'PRESS', 1), ('CUT', 2, 'CUT', 'OLD', 2); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\", \"U_Status\") VALUES (1, 1, 1, 'RTG', 1, 'CUT', 10, 'NS'); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgCode\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\", \"U_RscType\", \"U_Active\") VALUES " +
                "(1, 1, 1, 'RTG', 1, 'CUT', 'LATHE', 'M', 'Y')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            // Menu 1281 is activated before docEntry is typed and item 1 clicked, which brings
            // order 1 onto the screen.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            // The tab is pressed and operation row 1 is selected before choosing, so the list is
            // built for CUT.
            Run(application, "press", form.UniqueID, "tab_6");
            Run(application, "press", form.UniqueID, "Operation", "1");
            // Resource lines of the selected operation; row 0 is the LATHE line from
            // @DORBEFEN_MOR16.
            Gui.DataTable lines = form.DataSources.DataTables.Item("OprRscGrdDT");

            // OLD belongs to CUT in @DORBEFEN_OPR2, but its U_Activity is I, so the choice is
            // refused and the line keeps LATHE.
            Run(application, "choose", form.UniqueID, "OprRscGrd", "U_RscCode", "0", "OLD");
            Assert.Equal("LATHE", lines.GetValue("U_RscCode", 0));
            // PRESS belongs to CUT with U_Activity A, so it is taken.
            Run(application, "choose", form.UniqueID, "OprRscGrd", "U_RscCode", "0", "PRESS");
            Assert.Equal("PRESS", lines.GetValue("U_RscCode", 0));
            // The form is closed before the company disconnects.
            form.Close();
            company.Disconnect();
        }
    }
}
