// Screens whose own lists open the data selector: the row a user picks there goes back to the screen's handler
// (through the framework, when the selector closes) and lands in the screen's record.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.CoreUI
{
    public class DataSelectorPickTests
    {
        /// <summary>
        /// The command runner is looked up once for the whole class. Each call passes the
        /// application, a verb and a List&lt;string&gt; of arguments.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
        /// <summary>
        /// Open sets this field, and Pick and the direct runner calls use it, so every test calls
        /// Open first.
        /// </summary>
        Gui.Application application;

        /// <summary>A fresh database (with the quantity registrations' table for their screen) with the given rows, then the screen of the menu entry (if any), opened behind the licence check.</summary>
        Gui.Form Open(string database, string menu, string rows, params string[] tableNamespaces)
        {
            // The database is built with the named table namespaces. The returned Company then
            // runs the rows SQL, which may hold several statements separated by semicolons.
            Company company = FreshDatabase.Make(database, tableNamespaces);
            // Only the quantity registration screen gets an extra table. Setup is given current
            // version 0, required version 1, CreateProgressBar false and OmmitActions true before
            // Update runs over the TaskQuantityRegistration tables.
            if (menu == "DORBEFEN_TQR")
                new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll", "CylaLia.GarveLio.Database.Tables.TaskQuantityRegistration")
                { GetCurrentDbNumber = () => 0.0, GetRequiredDbNumber = () => 1.0, CreateProgressBar = false, OmmitActions = true }.Update();
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(rows);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // A null menu loads no form and returns null; the goods receipt test opens its form
            // from the client instead.
            return menu == null ? null : FormDispatcher.Dispatch(menu).LoadForm();
        }

        /// <summary>The user opens the list ("choose form item [column row] value"), picks the row in the selector and presses Select.</summary>
        void Pick(Gui.Form form, int row, params string[] choose)
        {
            // The runner words are the form's id followed by the choose arguments. For example,
            // DORBEFEN_SIT1 SubRev 1 x gives matrix, column, row and a value.
            var words = new List<string> { form.UniqueID };
            words.AddRange(choose);
            run.Invoke(null, new object[] { application, "choose", words });
            // Opening the list must leave the data selector as the active form. Otherwise the test
            // fails here, before any press.
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            // The row is the grid row in the selector. Row 1 is the second listed record, which is
            // why the tests expect the second of their inserted rows: R2, HAMMER, PACK, B2 and
            // TP2.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", row.ToString() } });
            // selectBtn is pressed only after the grid row, so a selection already exists when the
            // selector hands its row back.
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
        }

        [Fact]
        public void TheSubstitutesRevisionPickedBecomesTheLinesSubstituteRevision()
        {
            Gui.Form form = Open("sbo_test_coreui_subst", "DORBEFEN_Substitute",
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_ParentItemCode\", \"U_Code\", \"U_Status\") VALUES ('ALT', 1, 'ALT', 'R1', 'ACT'), ('ALT', 2, 'ALT', 'R2', 'ACT')",
                "Substitute", "ItemDetails");
            // A line is added with U_SItemCode ALT, and the matrix is reloaded from the data
            // source. This gives row 1's SubRev list an item whose revisions R1 and R2 were
            // inserted.
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_SIT1");
            lines.InsertRecord(0);
            lines.SetValue("U_SItemCode", 0, "ALT");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_SIT1").Specific).LoadFromDataSource();
            Pick(form, 1, "DORBEFEN_SIT1", "SubRev", "1", "x");
            // GetValue returns the field padded, hence the Trim before comparing with R2.
            Assert.Equal("R2", lines.GetValue("U_SRevision", 0).Trim());
        }

        [Fact]
        public void TheToolPickedInTheResourcesToolListBecomesItsLinkedTool()
        {
            Gui.Form form = Open("sbo_test_coreui_rsctool", "DORBEFEN_12",
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"U_RscCode\", \"U_RscType\") VALUES ('1', 'DRILL', 'T'), ('2', 'HAMMER', 'T'), ('3', 'MILL', 'M')",
                "Resources");
            Gui.DBDataSource tools = form.DataSources.DBDataSources.Item("@DORBEFEN_RSC2");
            if (tools.Size == 0) tools.InsertRecord(0);
            ((Gui.Matrix)form.Items.Item("rscLToMtx").Specific).LoadFromDataSource();
            Pick(form, 1, "rscLToMtx", "lToCodCol", "1", "x");
            // HAMMER is the second of the inserted tool rows, matching grid row 1.
            Assert.Equal("HAMMER", tools.GetValue("U_LinkToolCode", 0).Trim());
        }

        [Fact]
        public void TheOrdersResourceLinePickedAfterTheOrderBecomesTheDownTimesOperation()
        {
            Gui.Form form = Open("sbo_test_coreui_dtm", "DORBEFEN_DownTime",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Status\") VALUES (7, 17, 'FG', 'RL'); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\") VALUES (7, 1, 3, 1, 'CUT', 'MILL'), (7, 2, 4, 2, 'PACK', 'MILL')",
                "DownTime", "DownTimeReason", "ManufacturingOrder", "Operations", "Resources");
            // Menu item 1282 is activated on the down time form before any value is set on it.
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("rscCodBox").Specific).Value = "MILL";
            // The resource MILL is set before the order, and the order box is given 7 directly.
            // Order 7 has two resource lines on MILL, and row 1 is the second: LineNum 4,
            // operation PACK.
            Pick(form, 1, "morBox", "7");
            Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
            Assert.Equal("7 17 4 PACK", string.Join(" ", header.GetValue("U_MorDE", 0).Trim(), header.GetValue("U_MorDN", 0).Trim(), header.GetValue("U_RscLine", 0).Trim(), header.GetValue("U_OprCode", 0).Trim()));
        }

        [Fact]
        public void TheOrdersOperationPickedBecomesTheQuantityRegistrationsOperation()
        {
            // The screen's own tables come from the Setup run in Open, not from the namespaces
            // listed here.
            Gui.Form form = Open("sbo_test_coreui_tqr", "DORBEFEN_TQR",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 7, 'FG'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\") VALUES (7, 1, 1, 1, 'CUT', 10), (7, 2, 2, 2, 'PACK', 20); " +
                "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"U_OprCode\", \"U_OprName\") VALUES ('1', 'CUT', 'Cut'), ('2', 'PACK', 'Pack')",
                "ManufacturingOrder", "Operations");
            application.ActivateMenuItem("1282");
            // The order is chosen by value with no selector step. Only then is the operation list
            // opened through Pick, so it lists order 7's operation lines.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "tbxOrder", "7" } });
            Pick(form, 1, "tbxopr", "x");
            // Row 1 is the second operation line, so code PACK and line number 2 land in the
            // screen's user data sources.
            Assert.Equal("PACK", form.DataSources.UserDataSources.Item("OprCode").Value.Trim());
            Assert.Equal("2", form.DataSources.UserDataSources.Item("OprLineNum").Value.Trim());
        }

        [Fact]
        public void TheItemPickedInTheItemDetailsCopyFromListBecomesTheItemToCopyFrom()
        {
            Gui.Form form = Open("sbo_test_coreui_idtcpy", "DORBEFEN_ItemDetails",
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('A1', 'A1', 'A1'), ('B2', 'B2', 'B2')",
                "ItemDetails");
            // Row 1 in the selector gives B2, the second item inserted.
            Pick(form, 1, "OgnCpyFEdt", "x");
            Assert.Equal("B2", form.DataSources.UserDataSources.Item("CpyFDs").ValueEx);
        }

        [Fact]
        public void AGoodsReceiptLinesQualityControlTestsAreListedAndTheTestProtocolPickedOpensANewTestOfIt()
        {
            // No menu is given, so no screen is loaded. The rows set up receipt 801 with one line
            // for item GRQC, three QC tests on 801 of which two are for GRQC, and two test
            // protocols for GRQC.
            Open("sbo_test_coreui_grqct", null,
                "INSERT INTO \"OIGN\" (\"DocEntry\", \"DocNum\") VALUES (801, 801); INSERT INTO \"IGN1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"Quantity\") VALUES (801, 0, 'GRQC', 5); " +
                "INSERT INTO \"@DORBEFEN_OQCT\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_MnfOrder\", \"U_TransType\") VALUES (5, 5, 'GRQC', 801, 'GR'), (6, 6, 'GRQC', 801, 'GR'), (7, 7, 'OTHER', 801, 'GR'); " +
                "INSERT INTO \"@DORBEFEN_OTCL\" (\"Code\", \"Name\", \"U_TestPrclCode\", \"U_ItemCode\", \"U_TrsMnfGdsRcpt\") VALUES ('1', '1', 'TP1', 'GRQC', 'Y'), ('2', '2', 'TP2', 'GRQC', 'Y')",
                "QualityControl.QualityControlTest", "QualityControl.TestProtocol");
            // Receipt 801 on the client's screen.
            Gui.Form form = application.OpenForm(Gui.BoFormObjectEnum.fo_GoodsReceipt, "", "801");
            // The user's right click on the receipt's line, then the context menu's entry that lists its QC tests.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "13", "1", "1" } });
            // The menu verb takes the menu id first and the form id second, unlike the other
            // verbs.
            run.Invoke(null, new object[] { application, "menu", new List<string> { "DORBEFEN_OpenExsitingQualityControlTest", form.UniqueID } });
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            Gui.DataTable listed = selector.DataSources.DataTables.Item("dataTable");
            // Tests 5 and 6 are listed but test 7, whose item is OTHER, is not, so the list is
            // narrowed to the line's item.
            Assert.Equal("5 6", string.Join(" ", Enumerable.Range(0, listed.Rows.Count).Select(r => listed.GetValue("DocEntry", r))));
            // The selector is closed without a pick, so the next menu entry opens a fresh one.
            selector.Close();

            // The entry that creates a QC test lists the item's test protocols; the one picked gives the new test.
            run.Invoke(null, new object[] { application, "menu", new List<string> { "DORBEFEN_CreateQualityControlTest", form.UniqueID } });
            selector = application.Forms.ActiveForm;
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "grid", "1" } });
            run.Invoke(null, new object[] { application, "press", new List<string> { selector.UniqueID, "selectBtn" } });
            // After the pick, the new QC test form is active. Its header must hold protocol TP2
            // from grid row 1, transaction type GR, receipt 801 and item GRQC.
            Gui.Form test = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_QCTest", test.TypeEx);
            Gui.DBDataSource header = test.DataSources.DBDataSources.Item("@DORBEFEN_OQCT");
            Assert.Equal("TP2 GR 801 GRQC", string.Join(" ", header.GetValue("U_TestProtocolNo", 0).Trim(), header.GetValue("U_TransType", 0).Trim(), header.GetValue("U_MnfOrder", 0).Trim(), header.GetValue("U_ItemCode", 0).Trim()));
        }
    }
}
