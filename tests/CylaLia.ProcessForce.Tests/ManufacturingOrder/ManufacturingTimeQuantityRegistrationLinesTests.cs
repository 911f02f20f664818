// The manufacturing time quantity registration screen (menu DORBEFEN_TQR) behind the licence check, as a user
// fills it in add mode: the order from its list, the operation and the resource from the order's lines in the
// data selector (the resource's line comes to the quantity lines), a rework reason and its quantity on that line,
// counted in the total and saved with the registration (a line turned to scrap takes a scrap reason); the
// employee picked, saved with the quantity.
using System.Collections.Generic;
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Each test gets its own instance from xUnit, so application and company are set by that
    /// test's Open call only. The form is closed and the company disconnected in finally.
    /// </summary>
    public class ManufacturingTimeQuantityRegistrationLinesTests
    {
        /// <summary>
        /// Looked up once for the class; User passes the application, the verb and the words to it.
        /// </summary>
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
        Gui.Application application;
        Company company;

        /// <summary>A fresh database with an order (operations CUT, PACK; PACK on resources SAW and DRILL), the screen in add mode.</summary>
        Gui.Form Open(string database)
        {
            company = FreshDatabase.Make(database, "ManufacturingOrder", "Operations", "Resources", "Rework");
            // Applies the TaskQuantityRegistration tables from the named database assembly, with
            // current number 0 and required number 1, no progress bar and actions omitted.
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll", "CylaLia.GarveLio.Database.Tables.TaskQuantityRegistration")
            { GetCurrentDbNumber = () => 0.0, GetRequiredDbNumber = () => 1.0, CreateProgressBar = false, OmmitActions = true }.Update();
            ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 7, 'FG'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_OprSequence\") VALUES (7, 1, 1, 1, 'CUT', 10), (7, 2, 2, 2, 'PACK', 20); " +
                "INSERT INTO \"@DORBEFEN_MOR16\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_RtgOprCode\", \"U_OprCode\", \"U_RscCode\") VALUES (7, 1, 3, 2, 'PACK', 'SAW'), (7, 2, 4, 2, 'PACK', 'DRILL'); " +
                "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"U_OprCode\", \"U_OprName\") VALUES ('1', 'CUT', 'Cut'), ('2', 'PACK', 'Pack'); " +
                "INSERT INTO \"@DORBEFEN_ORSC\" (\"Code\", \"U_RscCode\", \"U_RscName\") VALUES ('1', 'SAW', 'Saw'), ('2', 'DRILL', 'Drill'); " +
                "INSERT INTO \"@DORBEFEN_ORWRS\" (\"Code\", \"Name\") VALUES ('RW1', 'Regrind'), ('RW2', 'Polish'); " +
                "INSERT INTO \"@DORBEFEN_OSCRS\" (\"Code\", \"Name\") VALUES ('SC1', 'Broken'), ('SC2', 'Bent')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TQR").LoadForm();
            // Menu 1282 puts the screen in add mode before order 7 is chosen in tbxOrder.
            application.ActivateMenuItem("1282");
            User("choose", form.UniqueID, "tbxOrder", "7");
            return form;
        }

        /// <summary>
        /// The words follow the verb as the client expects them, usually the form id first.
        /// </summary>
        void User(string verb, params string[] words) => run.Invoke(null, new object[] { application, verb, new List<string>(words) });

        /// <summary>The user opens the list ("choose form item [column row] value"), picks the row in the selector and presses Select.</summary>
        void Pick(Gui.Form form, int row, params string[] choose)
        {
            // The form's id comes first, then the chosen item and value. The selector opened by
            // the choose must be the active form, and row counts from 0 in its grid.
            var words = new List<string> { form.UniqueID };
            words.AddRange(choose);
            User("choose", words.ToArray());
            Gui.Form selector = application.Forms.ActiveForm;
            Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
            User("press", selector.UniqueID, "grid", row.ToString());
            User("press", selector.UniqueID, "selectBtn");
        }

        [Fact]
        public void TheResourcePickedForTheOperationGivesAQuantityLineOfIt()
        {
            Gui.Form form = Open("sbo_test_manufacturingorder_rsc2");
            try
            {
                // Time type S, then PACK (row 1 of the operations) and DRILL (row 1 of PACK's
                // resources, after SAW).
                User("set", form.UniqueID, "tbxTimeT", "S");
                Pick(form, 1, "tbxopr", "x");
                Pick(form, 1, "tbxrsc", "x");

                // The resource's code and its @DORBEFEN_MOR16 line number 4 are kept in user data
                // sources.
                Assert.Equal("DRILL 4", form.DataSources.UserDataSources.Item("RscCode").Value.Trim() + " " + form.DataSources.UserDataSources.Item("RscLineNum").Value.Trim());
                var lines = (Gui.Matrix)form.Items.Item("qtyMtx").Specific;
                Assert.Equal(1, lines.RowCount);
                // The one quantity line carries PACK and DRILL, reason type RW and the time type
                // S.
                Assert.Equal("PACK DRILL RW S", string.Join(" ", ((Gui.EditText)lines.GetCellSpecific("oprCol", 1)).Value, ((Gui.EditText)lines.GetCellSpecific("rscCol", 1)).Value,
                    ((Gui.ComboBox)lines.GetCellSpecific("rsnTCol", 1)).Value, ((Gui.ComboBox)lines.GetCellSpecific("tmTCol", 1)).Value));
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void AReworkLinesReasonAndQuantityCountInTheTotalAndAreSavedWithTheRegistration()
        {
            Gui.Form form = Open("sbo_test_manufacturingorder_rwk");
            try
            {
                User("set", form.UniqueID, "tbxTimeT", "R");
                Pick(form, 1, "tbxopr", "x");
                // Row 0 of the resources is SAW, line number 3, and row 0 of the rework reasons is
                // RW1.
                Pick(form, 0, "tbxrsc", "x");
                Pick(form, 0, "qtyMtx", "rsnCCol", "1", "x");
                User("cell", form.UniqueID, "qtyMtx", "qtCol", "1", "2");
                User("set", form.UniqueID, "tbxQt", "10");

                var lines = (Gui.Matrix)form.Items.Item("qtyMtx").Specific;
                Assert.Equal("RW1 Regrind", ((Gui.EditText)lines.GetCellSpecific("rsnCCol", 1)).Value + " " + ((Gui.EditText)lines.GetCellSpecific("rsnNCol", 1)).Value);
                // The total is the header quantity plus the line's: 10 + 2 = 12.
                Assert.Equal("12", form.DataSources.UserDataSources.Item("TlQt").ValueEx);

                User("press", form.UniqueID, "buttonOK");
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                var rows = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rows.DoQuery("SELECT \"U_BaseLine\", \"U_Type\", \"U_ReasonType\", \"U_ReasonCode\", \"U_Quantity\" FROM \"@DORBEFEN_OTQY\" ORDER BY \"U_Quantity\"");
                var saved = new List<string>();
                for (; !rows.EoF; rows.MoveNext())
                    saved.Add(string.Join(" ", rows.Fields.Item(0).Value, rows.Fields.Item(1).Value, rows.Fields.Item(2).Value, rows.Fields.Item(3).Value, rows.Fields.Item(4).Value));
                Assert.Equal(new[] { "3 R RW RW1 2", "3 R   10" }, saved);
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void TheEmployeePickedIsSavedWithTheQuantity()
        {
            Gui.Form form = Open("sbo_test_manufacturingorder_emp");
            try
            {
                ((Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset)).DoQuery("INSERT INTO \"OHEM\" (\"empID\", \"firstName\", \"lastName\") VALUES (5, 'Ann', 'Lee')");
                User("set", form.UniqueID, "tbxTimeT", "S");
                Pick(form, 1, "tbxopr", "x");
                Pick(form, 0, "tbxrsc", "x");
                User("choose", form.UniqueID, "tbxEmp", "5");
                User("set", form.UniqueID, "tbxQt", "4");

                User("press", form.UniqueID, "buttonOK");
                var rows = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rows.DoQuery("SELECT \"U_EmpID\", \"U_Type\", \"U_Quantity\" FROM \"@DORBEFEN_OTQY\"");
                // Exactly one row is stored, holding employee 5, type S and quantity 4.
                Assert.Equal(1, rows.RecordCount);
                Assert.Equal("5 S 4", string.Join(" ", rows.Fields.Item(0).Value, rows.Fields.Item(1).Value, rows.Fields.Item(2).Value));
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }

        [Fact]
        public void ALineTurnedToScrapTakesAScrapReasonAndIsSavedAsScrap()
        {
            Gui.Form form = Open("sbo_test_manufacturingorder_scr");
            try
            {
                User("set", form.UniqueID, "tbxTimeT", "R");
                Pick(form, 1, "tbxopr", "x");
                Pick(form, 0, "tbxrsc", "x");
                // The reason type is turned to SC before the reason is picked, so row 1 of the
                // selector gives SC2.
                User("cell", form.UniqueID, "qtyMtx", "rsnTCol", "1", "SC");
                Pick(form, 1, "qtyMtx", "rsnCCol", "1", "x");
                User("cell", form.UniqueID, "qtyMtx", "qtCol", "1", "3");
                User("set", form.UniqueID, "tbxQt", "10");
                User("press", form.UniqueID, "buttonOK");

                var rows = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // Only rows with a reason code are read, which leaves out the header quantity's
                // row.
                rows.DoQuery("SELECT \"U_ReasonType\", \"U_ReasonCode\", \"U_Quantity\" FROM \"@DORBEFEN_OTQY\" WHERE \"U_ReasonCode\" <> ''");
                Assert.Equal(1, rows.RecordCount);
                Assert.Equal("SC SC2 3", string.Join(" ", rows.Fields.Item(0).Value, rows.Fields.Item(1).Value, rows.Fields.Item(2).Value));
            }
            finally
            {
                form.Close();
                company.Disconnect();
            }
        }
    }
}
