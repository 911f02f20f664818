/*
 * Seeds a fresh database with an item, a warehouse and a manufacturing order using direct SQL,
 * then drives the pick order form through the client's non-public command runner, reached by
 * reflection, to copy from that order. The first test reads the copied line from the form's line
 * data source. It then presses Add and checks the saved row in the line table and the document
 * number field. The second test seeds the order's operation tables through a DI recordset instead,
 * drives the form through ClientUser, and reads the first row of the data selector's table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick order screen (menu DORBEFEN_24) on a database of its own: Copy From, Manufacturing Order,
    /// and an order picked in its list fill a new pick order with the order's manually issued item line
    /// (its open 5 of 8 planned, 3 issued, from its warehouse, based on the order's line); Add saves it,
    /// and the next order shows the series' next number. Copying from an order's operations lists its operation to pick.
    /// </summary>
    public class PickOrderCopyFromManufacturingOrderTests
    {
        /// <summary>
        /// The second test appends "opr" to this name, so it works on its own database and never
        /// sees the first test's rows.
        /// </summary>
        const string Database = "sbo_test_pick_copymor";

        /// <summary>
        /// Opens a new connection for each statement, so each seed insert is committed before the
        /// form reads it.
        /// </summary>
        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns each result row as its columns joined by "|", each converted with the invariant
        /// culture so numbers compare as plain text (a quantity of 5 gives "5" in any locale); no
        /// rows gives an empty list.
        /// </summary>
        static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => System.Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            }
            return rows;
        }

        [Fact]
        public void CopyFromAManufacturingOrderFillsItsOpenIssueLineAndAddSavesIt()
        {
            var company = FreshDatabase.Make(Database, "PickOrder", "ManufacturingOrder", "Configuration");
            Sql("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('POC24', 'Component')");
            Sql("INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W24', 'Stores')");
            Sql("INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 7, 'PROD')");
            Sql("INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_WhsCode\", \"U_PlannedQty\", \"U_ActualQty\", \"U_IssueType\") VALUES " +
                "(7, 1, 1, 'POC24', 'W24', 8, 3, 'M'), (7, 2, 2, 'POC24', 'W24', 4, 0, 'B')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // The UI assembly is loaded before the registration calls, so its types are already in
            // the process when they run.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_24").LoadForm();
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);
            // The runner takes the application, a verb and a list of arguments that starts with
            // the form's unique ID.
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The user data source check confirms that the combo choice took effect before the
            // order is chosen.
            run.Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "CpyFrom", "MOR" } });
            Assert.Equal("MOR", form.DataSources.UserDataSources.Item("CpyFrmTp").Value);
            // Choosing "7" through the hidden list button picks the order with DocEntry 7 seeded
            // above.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "HidCFLBtn", "7" } });

            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_POR1");
            // The data source can hold blank rows, so only rows with an item code count; exactly
            // one must remain, which rules out the B line.
            var shown = Enumerable.Range(0, lines.Size).Where(r => lines.GetValue("U_ItemCode", r).Trim().Length > 0).ToList();
            Assert.Single(shown);
            Assert.Equal("W24", lines.GetValue("U_SrcWhsCode", shown[0]).Trim());
            // Data source values come back as strings, so the quantity is parsed with the
            // invariant culture before it is compared with 5.
            Assert.Equal(5d, double.Parse(lines.GetValue("U_PlannedQty", shown[0]), System.Globalization.CultureInfo.InvariantCulture));

            // Pressing item "1" while the form is in add mode saves the document.
            run.Invoke(null, new object[] { application, "press", new List<string> { form.UniqueID, "1" } });
            Assert.Equal(new[] { "POC24|W24|5|999000001|7|1" },
                Rows("SELECT \"U_ItemCode\", \"U_SrcWhsCode\", CAST(\"U_PlannedQty\" AS integer), \"U_BaseType\", \"U_BaseEntry\", \"U_BaseLineNo\" FROM \"@DORBEFEN_POR1\" WHERE \"U_ItemCode\" <> ''"));
            // The next order, blank after the add, gets the default series and its next number again.
            Assert.Equal("2", ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value);
            form.Close();
            company.Disconnect();
        }

        [Fact]
        public void CopyFromAManufacturingOrdersOperationsListsItsOperation()
        {
            var company = FreshDatabase.Make(Database + "opr", "PickOrder", "ManufacturingOrder", "Configuration", "Operations");
            ((SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)).DoQuery(
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (7, 7, 'PROD'); " +
                "INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('CUT', 'CUT', 'CUT', 'Cutting'); " +
                "INSERT INTO \"@DORBEFEN_MOR12\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_OprCode\", \"U_RtgOprCode\", \"U_Status\", \"U_OprSequence\") VALUES (7, 1, 1, 'CUT', 1, 'NS', 1); " +
                "INSERT INTO \"@DORBEFEN_MOR14\" (\"DocEntry\", \"LineId\", \"U_OprCode\", \"U_RtgOprCode\", \"U_Direction\", \"U_ItemType\", \"U_BaseLine\", \"U_ItemCode\") VALUES (7, 1, 'CUT', 1, 'I', 'IT', 1, 'POC24'); " +
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_PlannedQty\", \"U_Result\", \"U_ActualQty\", \"U_IssueType\") VALUES (7, 1, 1, 'POC24', 8, 8, 3, 'M')");
            // ClientUser stands in for the reflection calls; Open returns the form's unique ID,
            // which each later Do call takes.
            var user = new ClientUser();
            string form = user.Open("DORBEFEN_24");
            // "MOROpr" copies from the order's operations rather than its item lines.
            user.Do("set", form, "CpyFrom", "MOROpr");
            user.Do("choose", form, "HidCFLBtn", "7");

            // The choice opens a separate data selector form, and its table is read there rather
            // than on the pick order form.
            Gui.DataTable operations = user.Form("DORBEFEN_DataSelector").DataSources.DataTables.Item("dataTable");
            // Columns 0, 3 and 4 of the first row must give the order number 7, the operation code
            // and the operation name.
            Assert.Equal("7 CUT Cutting", operations.GetValue(0, 0) + " " + operations.GetValue(3, 0) + " " + operations.GetValue(4, 0));
            company.Disconnect();
        }
    }
}
