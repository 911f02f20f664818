// The resource screen (menu DORBEFEN_12, form DORBEFEN_Resource): the group picked from the group name
// box's list (CFL_RSC_GRP) becomes the resource's group, and the box shows the group's name; a property
// picked on a property line (CFL_RSC_PRP1) becomes that line's property, with an EQ condition; a word
// picked on a line (CFL_WordCode, narrowed to the words of the line's property) becomes its word; the item
// picked in the item box (CFL_ItemCode) becomes the resource's item, a distribution rule picked in the second
// dimension box (CFL_Dim1..5) its U_OcrCode2.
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

namespace CylaLia.ProcessForce.Tests.Resources
{
    /// <summary>
    /// Each test builds its own named database, seeds the rows one pick needs, opens the resource
    /// screen through Open, drives the pick through Run and then reads the form's data sources. The
    /// finally block runs even when an assertion fails, so the form is closed and the company
    /// disconnected before the next test.
    /// </summary>
    public class ResourcePicksTests
    {
        /// <summary>
        /// Connects to the UI application and publishes it through ConnectionHolder.Application. It
        /// then loads the CylaLia.ProcessForce.UI assembly and makes both register calls, and only
        /// after that dispatches menu DORBEFEN_12 and loads its form. The application goes back
        /// through the out parameter so the caller can hand it to Run, menus and event hooks.
        /// </summary>
        private static Gui.Form Open(out Gui.Application application)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            return FormDispatcher.Dispatch("DORBEFEN_12").LoadForm();
        }

        /// <summary>
        /// Invokes the non-public static Run of the SAPbouiCOM.Commands type by reflection, with
        /// the application, a verb (choose, set, press, rclick) and the arguments as a list. For
        /// choose the arguments are the form UID and the item UID, for a matrix also the column and
        /// the row, and last the key of the picked record. For example "7" is the Code of the group
        /// row, and "SAW-1" the ItemCode.
        /// </summary>
        private static void Run(Gui.Application application, string verb, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, verb, new List<string>(args) });
        }

        [Fact]
        public void TheGroupPickedFromTheListBecomesTheResourcesGroup()
        {
            // The group row's Code '7' is the key the pick passes. U_RscGrpCode 'SAWS' and
            // U_RscGrpName 'Saw machines' are the two values the screen must take from it.
            Company company = FreshDatabase.Make("sbo_test_resources_grp", "Resources");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_ORGR\" (\"Code\", \"Name\", \"U_RscGrpCode\", \"U_RscGrpName\") VALUES ('7', '7', 'SAWS', 'Saw machines')");

            Gui.Form form = Open(out Gui.Application application);
            try
            {
                // Picks Code '7' in grpNamBox. The box must then show the name 'Saw machines'
                // while the header stores the code 'SAWS', so the shown value and the stored value
                // come from different columns of the same row.
                Run(application, "choose", form.UniqueID, "grpNamBox", "7");

                Assert.Equal("Saw machines", ((Gui.EditText)form.Items.Item("grpNamBox").Specific).Value.Trim());
                Assert.Equal("SAWS", form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC").GetValue("U_RscGrpCode", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void ThePropertyPickedOnALineBecomesThatLinesProperty()
        {
            Company company = FreshDatabase.Make("sbo_test_resources_prp", "Resources", "ResourcesProperty");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Code '3' is what the pick passes, and 'HEIGHT' is what the line must store.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OPRR\" (\"Code\", \"Name\", \"U_RscPrpCode\", \"U_RscPrpName\") VALUES ('3', '3', 'HEIGHT', 'Height')");

            Gui.Form form = Open(out Gui.Application application);
            try
            {
                // The line table is cleared and given one empty record at index 0, and the matrix
                // is reloaded from it, so matrix row 1 exists and is backed by record 0, which the
                // assertions read.
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_RSC1");
                lines.Clear();
                lines.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("rscPrpMtx").Specific).LoadFromDataSource();

                // Column prpCodCol, row 1, key '3'. Besides the code HEIGHT, the line must also
                // get the condition type 'EQ', which nothing in the test sets.
                Run(application, "choose", form.UniqueID, "rscPrpMtx", "prpCodCol", "1", "3");

                Assert.Equal("HEIGHT", lines.GetValue("U_PrpCode", 0).Trim());
                Assert.Equal("EQ", lines.GetValue("U_PrpConType", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void TheWordPickedOnAPropertyLineBecomesThatLinesWord()
        {
            Company company = FreshDatabase.Make("sbo_test_resources_wrd", "Resources", "ResourcesProperty", "Wordbook");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // Property HEIGHT (Code '3') has one word line, TALL, and the wordbook row with Code
            // '10' carries TALL. The pick passes '10', and the line must store 'TALL', the word
            // code rather than the row key.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OPRR\" (\"Code\", \"Name\", \"U_RscPrpCode\") VALUES ('3', '3', 'HEIGHT')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_PRR1\" (\"Code\", \"LineId\", \"U_WordCode\") VALUES ('3', 1, 'TALL')");
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OWRD\" (\"Code\", \"Name\", \"U_WordCode\", \"U_WordName\") VALUES ('10', '10', 'TALL', 'Tall')");

            Gui.Form form = Open(out Gui.Application application);
            try
            {
                Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_RSC1");
                lines.Clear();
                lines.InsertRecord(0);
                // The line gets its property before the pick because its word list is narrowed to
                // that property's words. The last assertion checks that the pick leaves HEIGHT as
                // it was.
                lines.SetValue("U_PrpCode", 0, "HEIGHT");
                ((Gui.Matrix)form.Items.Item("rscPrpMtx").Specific).LoadFromDataSource();

                Run(application, "choose", form.UniqueID, "rscPrpMtx", "prpWrCCol", "1", "10");

                Assert.Equal("TALL", lines.GetValue("U_WordCode", 0).Trim());
                Assert.Equal("HEIGHT", lines.GetValue("U_PrpCode", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void ThePickedItemAndDistributionRuleBecomeTheResources()
        {
            Company company = FreshDatabase.Make("sbo_test_resources_rscpick", "Resources");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('SAW-1', 'Saw blade')");
            // The distribution rule is put in dimension 2, the dimension of the Dim2Tbx box it is
            // picked in below.
            rs.DoQuery("INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrName\", \"DimCode\") VALUES ('PLANT2', 'Plant 2', 2)");

            Gui.Form form = Open(out Gui.Application application);
            try
            {
                Run(application, "choose", form.UniqueID, "ItmCodTbx", "SAW-1");
                // Both picks write to record 0 of the same header source, @DORBEFEN_ORSC:
                // U_ItemCode from ItmCodTbx and U_OcrCode2 from Dim2Tbx.
                Run(application, "choose", form.UniqueID, "Dim2Tbx", "PLANT2");

                Gui.DBDataSource resource = form.DataSources.DBDataSources.Item("@DORBEFEN_ORSC");
                Assert.Equal("SAW-1", resource.GetValue("U_ItemCode", 0).Trim());
                Assert.Equal("PLANT2", resource.GetValue("U_OcrCode2", 0).Trim());
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void TheHiddenCostingEntryAsksForTheCostingPickedForTheResource()
        {
            Company company = FreshDatabase.Make("sbo_test_resources_hdn", "Resources", "Calendars", "ResourcesAccounting", "Costing.ResourceCosting");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // A costing row for resource OVEN. Its Code 'C7' is the key the hidden list's pick
            // passes later.
            rs.DoQuery("INSERT INTO \"@DORBEFEN_ORCT\" (\"Code\", \"Name\", \"U_RscCode\", \"U_CostCategoryCode\") VALUES ('C7', 'C7', 'OVEN', '000')");

            Gui.Form form = Open(out Gui.Application application);
            try
            {
                // On the found resource (pickers shown) the right-click entry opens the hidden costing list on its code.
                application.ActivateMenuItem("1282");
                Run(application, "set", form.UniqueID, "rscCodBox", "OVEN");
                Run(application, "press", form.UniqueID, "1");
                application.ActivateMenuItem("1281");
                Run(application, "set", form.UniqueID, "rscCodBox", "OVEN");
                Run(application, "press", form.UniqueID, "1");
                application.Menus.Item("15883").Checked = true;
                // On the before-action of the right-click, while the menu is up, the handler
                // activates HdnRscCst only if the form's menu holds that entry, acting as the
                // user's click on it. bubble stays true so the event goes on.
                Gui.RightClickEventHandler entry = (ref Gui.ContextMenuInfo info, out bool bubble) =>
                {
                    bubble = true;
                    if (info.BeforeAction && form.Menu.Exists("HdnRscCst")) application.ActivateMenuItem("HdnRscCst");
                };
                application.RightClickEvent += entry;
                Run(application, "rclick", form.UniqueID, "rscCodBox");
                // Unhooked at once, so later right-clicks in the same application are not turned
                // into clicks on the entry.
                application.RightClickEvent -= entry;
                // The entry leaves the resource code OVEN in the HdnRscCst user data source, which
                // the pick below must empty again.
                Assert.Equal("OVEN", form.DataSources.UserDataSources.Item("HdnRscCst").ValueEx);
                // The costing picked asks for the resource costing screen (behind the licence check).
                string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_CRCT\" FatherUID=\"4352\" String=\"Resource Costing\"/></action></Menus></Application>";
                // Adds a DORBEFEN_CRCT menu entry, so the request for the costing screen shows up
                // as a menu event the counter can see.
                application.LoadBatchActions(ref menus);
                // Counts only the before-action events of DORBEFEN_CRCT, so the later check of
                // exactly 1 fails if the screen is asked for twice or not at all.
                int asked = 0;
                application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
                {
                    bubble = true;
                    if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_CRCT") asked++;
                };
                // Picks costing C7 in HdnRctTbx. This must raise one request for the costing
                // screen and clear HdnRscCst.
                Run(application, "choose", form.UniqueID, "HdnRctTbx", "C7");

                Assert.Equal(1, asked);
                Assert.Equal(string.Empty, form.DataSources.UserDataSources.Item("HdnRscCst").ValueEx);
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
