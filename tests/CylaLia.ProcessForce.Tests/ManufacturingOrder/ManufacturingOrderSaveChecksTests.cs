// The manufacturing order screen's checks of its order: a line whose formula gives no number is refused with the
// formula error, one whose formula does is added; an order whose phantom has no bill in the client asks to restore
// the bills (No refuses the add), with the client's bill it is added; a line's item is not cleared while a purchase
// order is based on the line, another sub-receipt line's is.
using System.Globalization;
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
    /// <summary>
    /// Each test builds its own database and opens the order screen through Open. It then drives
    /// the screen through Run, SetLine or direct clicks, and judges the save by the row count that
    /// Orders returns. xUnit runs the tests of one class one after another, so the shared static
    /// recordset always belongs to the database of the test that is running.
    /// </summary>
    public class ManufacturingOrderSaveChecksTests
    {
        /// <summary>
        /// Set by Open and reused by Orders and by the phantom test's insert, so it always points
        /// at the database of the most recent Open call.
        /// </summary>
        static Recordset records;

        /// <summary>
        /// Makes a fresh database with user fields on IGE1 and JDT1 and the four listed modules. It
        /// adds items FG, PH, RM1 and RM2, connects the client and registers the event handlers,
        /// then opens the screen from menu DORBEFEN_6 with FG and quantity 2 on the header.
        /// </summary>
        static Gui.Form Open(string database, string sql)
        {
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "IGE1", "JDT1" }, "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "ManufacturingRelations");
            records = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // The extra sql is appended right after the closing semicolon, so it must be whole
            // statements; the empty string adds nothing.
            records.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('FG', 'Cake'), ('PH', 'Dough'), ('RM1', 'Flour'), ('RM2', 'Yeast');" + sql);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            // The header values go straight into row 0 of the header data source rather than
            // through its boxes.
            form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").SetValue("U_ItemCode", 0, "FG");
            form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").SetValue("U_Quantity", 0, "2");
            return form;
        }

        static void SetLine(Gui.Form form, string table, string matrix, string field, string value)
        {
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item(table);
            if (lines.Size == 0) lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, table == "@DORBEFEN_MOR2" ? "PH" : "RM1");
            lines.SetValue(field, 0, value);
            ((Gui.Matrix)form.Items.Item(matrix).Specific).LoadFromDataSource();
        }

        /// <summary>
        /// Points the client's private static Out writer at a StringWriter, runs one line and puts
        /// Console.Out back. It returns what the client wrote, such as "STATUS error: ..." or
        /// "MESSAGE: ..." lines.
        /// </summary>
        static string Run(string line)
        {
            System.Type client = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client");
            PropertyInfo output = client.GetProperty("Out", BindingFlags.Static | BindingFlags.NonPublic);
            var log = new System.IO.StringWriter();
            output.SetValue(null, log);
            // An answer waits for the next message box; the other actions run as the stand-in client runs a user's line.
            string[] words = line.Split(' ');
            // For other verbs the line is split on spaces, so no argument can hold a space. An
            // argument written as "" becomes an empty string, which is how the purchase test
            // clears a cell.
            if (words[0] == "answer")
                client.GetMethod("Dispatch", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { line });
            else
                client.Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { ConnectionHolder.Application, words[0], words.Skip(1).Select(p => p == "\"\"" ? string.Empty : p).ToList() });
            output.SetValue(null, System.Console.Out);
            return log.ToString();
        }

        static string Orders()
        {
            records.DoQuery("SELECT COUNT(*) FROM \"@DORBEFEN_OMOR\"");
            return System.Convert.ToString(records.Fields.Item(0).Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void ALineWhoseFormulaGivesNoNumberIsRefusedWithTheFormulaError()
        {
            Gui.Form form = Open("sbo_test_mor_check_formula", string.Empty);
            SetLine(form, "@DORBEFEN_MOR3", "Items", "U_Formula", "abc");
            Assert.Contains("STATUS error: The formula abc of line 1 gives no number", Run("press " + form.UniqueID + " 1"));
            Assert.Equal("0", Orders());
            // The same row is given a formula built on U_Quantity, and the next click adds the
            // order.
            SetLine(form, "@DORBEFEN_MOR3", "Items", "U_Formula", "U_Quantity * 3");
            form.Items.Item("1").Click();
            Assert.Equal("1", Orders());
            form.Close();
        }

        [Fact]
        public void APhantomWithoutTheClientsBillAsksToRestoreTheBills()
        {
            Gui.Form form = Open("sbo_test_mor_check_phantom", string.Empty);
            SetLine(form, "@DORBEFEN_MOR2", "Phantoms", "U_Result", "1");
            // The answer is queued before the press, so the DORBEFEN_RestoreBOMS question the
            // press raises takes button 2. The order then stays unsaved.
            Run("answer 2");
            Assert.Contains("MESSAGE: DORBEFEN_RestoreBOMS", Run("press " + form.UniqueID + " 1"));
            Assert.Equal("0", Orders());
            // A bill coded PH, the phantom line's item, now exists, so the next press asks nothing
            // and adds the order.
            records.DoQuery("INSERT INTO \"OITT\" (\"Code\") VALUES ('PH')");
            Assert.DoesNotContain("MESSAGE", Run("press " + form.UniqueID + " 1"));
            Assert.Equal("1", Orders());
            form.Close();
        }

        [Fact]
        public void ALinesItemIsNotClearedWhileAPurchaseOrderIsBasedOnIt()
        {
            Gui.Form form = Open("sbo_test_mor_check_purchase",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\") VALUES (1, 1, 'FG', 2);" +
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_SubRecepitItem\") VALUES (1, 1, 1, 'RM1', 'Y'), (1, 2, 2, 'RM2', 'Y');" +
                "INSERT INTO \"OPOR\" (\"DocEntry\", \"DocNum\", \"CardCode\") VALUES (7, 7, 'V1');" +
                "INSERT INTO \"POR1\" (\"DocEntry\", \"LineNum\", \"ItemCode\", \"U_DocEntry\", \"U_ItemType\", \"U_LineNum\") VALUES (7, 0, 'RM1', 1, 'IT', 1)");
            // Menu 1281 puts the form in find mode; docEntry 1 and button 1 then load order 1.
            Run("menu 1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            // Clearing row 1's item both sets a status error naming purchase order 7 and refuses
            // the VALIDATE event.
            string refused = Run("cell " + form.UniqueID + " Items col_1 1 \"\"");
            Assert.Contains("STATUS error: The item of line 1 cannot be changed: the purchase order 7 is based on it.", refused);
            Assert.Contains("REFUSED: VALIDATE", refused);
            // The refused cell keeps the cursor until its item is given back.
            Run("cell " + form.UniqueID + " Items col_1 1 RM1");
            // Row 2 has no purchase order based on it, so its item can be cleared.
            Assert.DoesNotContain("REFUSED", Run("cell " + form.UniqueID + " Items col_1 2 \"\""));
            form.Close();
        }
    }
}
