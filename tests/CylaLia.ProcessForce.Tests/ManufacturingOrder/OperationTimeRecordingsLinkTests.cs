// The operation time recording screen's line links (item handler piece .8): a line's operation, resource
// and base order links ask for the operation, resource and manufacturing order screens' menu entries (each
// passes the licence check first, refused by the stand-in licence server); the distribution rule picked from
// its rule link lands in the line.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    public class OperationTimeRecordingsLinkTests
    {
        /// <summary>
        /// Non-public static Run of SAPbouiCOM.Commands, looked up once per class. It is called
        /// with the application, a command name and its argument list, and drives the client as a
        /// user would.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

        /// <summary>
        /// Connects to the running client, registers the application and loads and registers the UI
        /// handlers, in the same order as the other test classes.
        /// </summary>
        static Gui.Application StartClient()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return application;
        }

        [Fact]
        public void ALinesLinksAskForItsOperationResourceAndOrderScreens()
        {
            // The Operations and Resources tables are included alongside the recording tables.
            FreshDatabase.Make("sbo_test_manufacturingorder_lnk", "OperationTimeRecordings", "Operations", "Resources");
            Gui.Application application = StartClient();
            // Adds the three menu entries that the links ask for, so each UID exists in the client
            // when a link activates it.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_14\" FatherUID=\"4352\" String=\"Operations\"/>" +
                "<Menu UniqueID=\"DORBEFEN_12\" FatherUID=\"4352\" String=\"Resources\"/><Menu UniqueID=\"DORBEFEN_6\" FatherUID=\"4352\" String=\"Orders\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            var asked = new List<string>();
            // bubble stays true so the menu event still reaches the other handlers. Only
            // before-action events with the DORBEFEN_ prefix are recorded, so each link adds its
            // UID once.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID.StartsWith("DORBEFEN_"))
                    asked.Add(menu.MenuUID);
            };

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            // One line row carries an operation, a resource and a base order entry, so all three
            // links have a value to follow.
            lines.InsertRecord(0);
            lines.SetValue("U_OprCode", 0, "CUT");
            lines.SetValue("U_RscCode", 0, "SAW");
            lines.SetValue("U_BaseEntry", 0, "7");
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();
            // Columns are clicked in the order operation, resource, base order; the expected list
            // below follows that order.
            foreach (string column in new[] { "occol", "rccol", "bdcol" })
                run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "lines", column, "1" } });

            Assert.Equal(new[] { "DORBEFEN_14", "DORBEFEN_12", "DORBEFEN_6" }, asked);
        }

        [Fact]
        public void TheRulePickedFromALinesRuleLinkLandsInTheLine()
        {
            // The database holds only the recording tables; the rule is added directly to OOCR
            // below.
            var company = FreshDatabase.Make("sbo_test_manufacturingorder_lrl", "OperationTimeRecordings");
            var rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Inserts an active distribution rule CC1 in dimension 1, so the selection list has a
            // row to pick.
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\", \"Active\") VALUES ('CC1', 'Assembly hall', 1, 'Y')");
            Gui.Application application = StartClient();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_86").LoadForm();
            var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");
            lines.InsertRecord(0);
            lines.SetValue("U_RscCode", 0, "SAW");
            ((Gui.Matrix)form.Items.Item("lines").Specific).LoadFromDataSource();

            // The rule link on row 1 opens the selection form, which becomes the active form.
            run.Invoke(null, new object[] { application, "link", new List<string> { form.UniqueID, "lines", "OcrCodeDS", "1" } });
            Gui.Form selection = application.Forms.ActiveForm;
            // Picks CC1 in column Col02, row 1, of the selection form's item 3.
            run.Invoke(null, new object[] { application, "choose", new List<string> { selection.UniqueID, "3", "Col02", "1", "CC1" } });
            // Item 1 confirms the selection form, which writes the chosen rule back to the line.
            run.Invoke(null, new object[] { application, "press", new List<string> { selection.UniqueID, "1" } });
            // The rule is read from the line data source, not from the database, because the
            // recording is never saved.
            Assert.Equal("CC1", lines.GetValue("U_OcrCode", 0).Trim());
        }
    }
}
